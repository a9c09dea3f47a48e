#!/usr/bin/env bash
# Compila e roda os testes: sobe o banco local e o servidor web (se não estiverem no ar) e
# executa dotnet test.
set -u
. "$(dirname "${BASH_SOURCE[0]}")/env.sh"
cd "$ROOT"

bash scripts/db.sh start || exit 1
dotnet build Security.sln || exit 1
bash scripts/web.sh start || exit 1
export WEB_PORT

saida="$ROOT/.data/dotnet-test.log"
dotnet test Security.sln --no-build 2>&1 | tee "$saida"
rc=${PIPESTATUS[0]}

# Linha de resumo simples ("N passed, N failed") a partir do resumo do dotnet test.
passou=$(grep -oE 'Passed: +[0-9]+' "$saida" | grep -oE '[0-9]+' | awk '{t+=$1} END{print t+0}')
falhou=$(grep -oE 'Failed: +[0-9]+' "$saida" | grep -oE '[0-9]+' | awk '{t+=$1} END{print t+0}')
echo "tests: $passou passed, $falhou failed"
[ "$passou" -gt 0 ] || rc=1
exit $rc
