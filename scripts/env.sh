# Configuração única de portas e caminhos do ambiente local (banco, FastCGI, nginx).
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
DB_PORT="${DB_PORT:-3307}"
DB_DATA="$ROOT/.data/mariadb"
DB_USER=security
DB_PASSWORD=security
WEB_PORT="${WEB_PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
