#!/usr/bin/env bash
# Compila e sobe o programa: banco local, mono-fastcgi-server4 e nginx em 127.0.0.1.
# Ctrl+C para tudo o que subiu.
set -u
. "$(dirname "${BASH_SOURCE[0]}")/env.sh"
cd "$ROOT"

dotnet build Security.csproj || exit 1
bash scripts/db.sh start || exit 1
trap 'bash scripts/web.sh stop; bash scripts/db.sh stop; exit 0' INT TERM
bash scripts/web.sh start || { bash scripts/web.sh stop; bash scripts/db.sh stop; exit 1; }
echo "Programa no ar: http://127.0.0.1:$WEB_PORT/ControleAcesso/ (Ctrl+C para parar)"
while true; do sleep 3600 & wait $!; done
