#!/usr/bin/env bash
# Banco local (MariaDB em modo Oracle) do projeto: scripts/db.sh start | stop
# Servidor privado: datadir, socket, pid e log em $ROOT/.data, porta $DB_PORT só em 127.0.0.1.
# Na primeira subida (datadir novo) cria os bancos SECURITY e PRODATA, o usuário da aplicação
# e carrega db/*.sql em ordem de nome.
set -u
. "$(dirname "${BASH_SOURCE[0]}")/env.sh"

SOCK="$ROOT/.data/mariadb.sock"
PIDF="$ROOT/.data/mariadb.pid"
LOG="$ROOT/.data/mariadb.log"
MARCA="$DB_DATA/.carga_ok"   # existe só depois da carga completa

responde() {
    mariadb-admin --no-defaults --socket="$SOCK" -uroot ping >/dev/null 2>&1
}

pid_vivo() {
    [ -f "$PIDF" ] && kill -0 "$(cat "$PIDF")" 2>/dev/null
}

parar() {
    if responde; then
        mariadb-admin --no-defaults --socket="$SOCK" -uroot shutdown >/dev/null 2>&1
    elif pid_vivo; then
        kill "$(cat "$PIDF")"
    else
        echo "db.sh: servidor não está rodando"
        return 0
    fi
    for _ in $(seq 1 60); do
        pid_vivo || { echo "db.sh: servidor parado"; return 0; }
        sleep 1
    done
    echo "db.sh: o servidor não parou em 60s" >&2
    return 1
}

falha() {
    echo "db.sh: $1" >&2
    parar
    rm -rf "$DB_DATA"
    exit 1
}

iniciar() {
    if responde || pid_vivo; then
        echo "db.sh: servidor já está rodando (porta $DB_PORT)"
        return 0
    fi
    mkdir -p "$ROOT/.data"

    local novo=0
    if [ ! -f "$MARCA" ]; then
        # datadir novo (ou carga anterior pela metade): começa do zero
        novo=1
        rm -rf "$DB_DATA"
        mkdir -p "$DB_DATA"
        mariadb-install-db --no-defaults --datadir="$DB_DATA" --user=root \
            --auth-root-authentication-method=normal --skip-test-db \
            --lower-case-table-names=1 >>"$LOG" 2>&1 \
            || { echo "db.sh: mariadb-install-db falhou (veja $LOG)" >&2; rm -rf "$DB_DATA"; exit 1; }
    fi

    setsid mariadbd --no-defaults --datadir="$DB_DATA" --socket="$SOCK" --pid-file="$PIDF" \
        --port="$DB_PORT" --bind-address=127.0.0.1 --skip-networking=0 --user=root \
        --sql-mode=ORACLE --lower-case-table-names=1 \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
        --log-error="$LOG" </dev/null >>"$LOG" 2>&1 &

    for _ in $(seq 1 60); do
        responde && break
        sleep 1
    done
    responde || falha "o servidor não respondeu em 60s (veja $LOG)"

    if [ "$novo" = 1 ]; then
        mariadb --no-defaults --socket="$SOCK" -uroot --default-character-set=utf8mb4 <<SQL \
            || falha "não foi possível criar bancos e usuário"
CREATE DATABASE SECURITY CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE DATABASE PRODATA CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
CREATE USER '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL ON SECURITY.* TO '$DB_USER'@'127.0.0.1';
GRANT ALL ON SECURITY.* TO '$DB_USER'@'localhost';
GRANT ALL ON PRODATA.* TO '$DB_USER'@'127.0.0.1';
GRANT ALL ON PRODATA.* TO '$DB_USER'@'localhost';
SQL
        for f in "$ROOT"/db/*.sql; do
            [ -e "$f" ] || continue
            echo "db.sh: carregando ${f#$ROOT/}"
            mariadb --no-defaults --socket="$SOCK" -uroot --default-character-set=utf8mb4 SECURITY <"$f" \
                || falha "falha ao carregar ${f#$ROOT/}"
        done
        touch "$MARCA"
    fi
    echo "db.sh: servidor no ar (127.0.0.1:$DB_PORT)"
}

case "${1:-}" in
    start) iniciar ;;
    stop) parar ;;
    *) echo "uso: $0 start|stop" >&2; exit 2 ;;
esac
