#!/usr/bin/env bash
# Compila e sobe o programa: banco local (MariaDB em modo Oracle).
set -u
. "$(dirname "${BASH_SOURCE[0]}")/env.sh"
cd "$ROOT"

dotnet build Security.csproj || exit 1
bash scripts/db.sh start || exit 1
echo "Banco no ar em 127.0.0.1:$DB_PORT (pare com: bash scripts/db.sh stop)"
