#!/usr/bin/env bash
# ./run.sh test  : installs, builds, starts PostgreSQL and the site, runs the tests, stops the site
# ./run.sh start : the same up to a running site, then serves until interrupted
set -e
cd "$(dirname "$0")"
ROOT=$PWD
SITE=$ROOT/src/processingweb/LORVETRO.PaymentGateway
RUN=$ROOT/obj/run
PORT=8080
FCGI_PORT=9000

missing=""
for p in mono-complete mono-fastcgi-server4 nginx-light postgresql; do
    dpkg -s $p >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

dotnet build tests/LORVETRO.PaymentGateway.Tests

# the role and database that web.config names, with schema.sql in a fresh database
PGVERSION=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_ctlcluster $PGVERSION main status >/dev/null || pg_ctlcluster $PGVERSION main start
psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
psql_admin -c "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'lorvetro') THEN CREATE ROLE lorvetro LOGIN PASSWORD 'lorvetro'; END IF; END \$\$"
psql_admin -c "DROP DATABASE IF EXISTS lorvetro_pg" -c "CREATE DATABASE lorvetro_pg OWNER lorvetro"
PGPASSWORD=lorvetro psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U lorvetro -d lorvetro_pg -f "$SITE/schema.sql"

# the site: fastcgi-mono-server4 behind nginx, on 127.0.0.1 only
mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log $RUN/nginx-access.log;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
FCGI_PID=$!
stop_site() { nginx -c "$RUN/nginx.conf" -s stop >/dev/null 2>&1 || true; kill $FCGI_PID 2>/dev/null || true; }
trap stop_site EXIT
nginx -c "$RUN/nginx.conf"
URL=http://127.0.0.1:$PORT/SendDataTechProcess.aspx
for i in $(seq 60); do
    curl -sf -o /dev/null "$URL" && break
    sleep 1
done

if [ "$1" = "start" ]; then
    echo "Serving $URL (Ctrl+C stops)"
    wait $FCGI_PID
else
    dotnet test tests/LORVETRO.PaymentGateway.Tests --no-build
fi
