#!/usr/bin/env bash
# Servidor web local: scripts/web.sh start | stop
# mono-fastcgi-server4 com as duas aplicações (/ControleAcesso e /Integrador) e nginx na frente,
# ambos só em 127.0.0.1; configuração, pids e logs em $ROOT/.data/web.
set -u
. "$(dirname "${BASH_SOURCE[0]}")/env.sh"

WEB="$ROOT/.data/web"
export MONO_IOMAP=all

vivo() { [ -f "$WEB/$1.pid" ] && kill -0 "$(cat "$WEB/$1.pid")" 2>/dev/null; }

iniciar() {
    mkdir -p "$WEB/tmp"
    if ! vivo fastcgi; then
        setsid fastcgi-mono-server4 \
            "/applications=/ControleAcesso:$ROOT/001_ControleAcesso/src/,/Integrador:$ROOT/002_Integrador/src/" \
            "/socket=tcp:127.0.0.1:$FCGI_PORT" </dev/null >"$WEB/fastcgi.log" 2>&1 &
        echo $! >"$WEB/fastcgi.pid"
    fi
    cat >"$WEB/nginx.conf" <<CONF
daemon off;
pid $WEB/nginx.pid;
error_log $WEB/nginx-error.log;
events {}
http {
    access_log $WEB/nginx-access.log;
    client_body_temp_path $WEB/tmp/body;
    fastcgi_temp_path $WEB/tmp/fastcgi;
    proxy_temp_path $WEB/tmp/proxy;
    uwsgi_temp_path $WEB/tmp/uwsgi;
    scgi_temp_path $WEB/tmp/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        charset utf-8;
        root $ROOT;
        location ~ ^/(ControleAcesso|Integrador)$ { return 302 /\$1/; }
        location ~ ^/(ControleAcesso|Integrador)/$ { rewrite ^(.*)/$ \$1/Default.aspx last; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    if ! vivo nginx; then
        setsid nginx -c "$WEB/nginx.conf" -p "$WEB" </dev/null >>"$WEB/nginx-error.log" 2>&1 &
    fi
    # Pronto quando a página de login responde (a primeira compila as páginas: pode demorar).
    for _ in $(seq 1 120); do
        curl -sf -o /dev/null -m 60 "http://127.0.0.1:$WEB_PORT/ControleAcesso/Login/Login.aspx" && return 0
        sleep 1
    done
    echo "web.sh: o servidor web não respondeu (veja $WEB)" >&2
    return 1
}

parar() {
    for p in nginx fastcgi; do
        if vivo $p; then
            pid=$(cat "$WEB/$p.pid")
            pkill -P "$pid" 2>/dev/null
            kill "$pid" 2>/dev/null
        fi
        rm -f "$WEB/$p.pid"
    done
}

case "${1:-}" in
    start) iniciar ;;
    stop) parar ;;
    *) echo "uso: $0 start|stop" >&2; exit 2 ;;
esac
