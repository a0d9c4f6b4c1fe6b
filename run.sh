#!/usr/bin/env bash
# ./run.sh start  installs what is missing, builds, starts the SQL Server stand-in,
#                 fastcgi-mono-server4 and nginx on 127.0.0.1 and prints the site's address.
# ./run.sh test   the same, then runs all tests and stops the services.
# ./run.sh stop   stops the services.
# Ports: SAM_PORT (site, 8080), SAM_FCGI_PORT (9000), SAM_SQL_PORT (14330) and SAM_SMTP_PORT
# (2525); web.config names the same SQL and SMTP ports.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/.run"
PORT="${SAM_PORT:-8080}"
FCGI_PORT="${SAM_FCGI_PORT:-9000}"
SQL_PORT="${SAM_SQL_PORT:-14330}"
SMTP_PORT="${SAM_SMTP_PORT:-2525}"
export MONO_IOMAP=all

install() {
    if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null \
        || ! command -v nginx >/dev/null || ! ldconfig -p | grep -q libgdiplus \
        || ! /usr/bin/python3 -c "import aiosmtpd" 2>/dev/null; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel mono-fastcgi-server4 nginx-light libgdiplus \
            python3-aiosmtpd >/dev/null
    fi
    (cd "$ROOT/web" && npm install --no-audit --no-fund --loglevel=error)
}

build() {
    dotnet build "$ROOT/SAM3.slnx" -nologo -v quiet -clp:ErrorsOnly
}

wait_port() {
    for _ in $(seq 1 120); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing listens on port $1" >&2
    return 1
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -p "$RUN" -s stop 2>/dev/null || true
    for name in fastcgi sqlserver smtp; do
        [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
        rm -f "$RUN/$name.pid"
    done
}

start() {
    stop
    mkdir -p "$RUN/tmp" /tmp/sam3-mail/cur /tmp/sam3-mail/new /tmp/sam3-mail/tmp
    cd "$ROOT"
    dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$SQL_PORT" db/schema.sql db/sample.sql \
        >"$RUN/sqlserver.log" 2>&1 &
    echo $! >"$RUN/sqlserver.pid"
    /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox /tmp/sam3-mail \
        >"$RUN/smtp.log" 2>&1 &
    echo $! >"$RUN/smtp.pid"
    wait_port "$SQL_PORT"
    wait_port "$SMTP_PORT"
    fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
        >"$RUN/fastcgi.log" 2>&1 &
    echo $! >"$RUN/fastcgi.pid"
    cat >"$RUN/nginx.conf" <<EOF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/web;
        location = / { return 302 /DashboardPage.aspx; }
        location /node_modules/ { }
        location /images/ { }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_split_path_info ^(.+\.(?:aspx|ashx|asmx|axd))(/.*)\$;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO \$fastcgi_path_info;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF
    nginx -c "$RUN/nginx.conf" -p "$RUN"
    wait_port "$FCGI_PORT"
    wait_port "$PORT"
    echo "SAM3 is running at http://127.0.0.1:$PORT/ (sign in at /CM1001.aspx with user number 1)"
}

case "${1:-start}" in
    start) install; build; start ;;
    stop) stop ;;
    test)
        install; build; start
        trap stop EXIT
        SAM_URL="http://127.0.0.1:$PORT/" dotnet test "$ROOT/tests/SAM3.Tests.csproj" --no-build -nologo
        ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
