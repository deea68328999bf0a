#!/usr/bin/env bash
# 安裝缺少的套件、建置，啟動 PostgreSQL(結構與範例資料)及網站(nginx + fastcgi-mono-server4，127.0.0.1)
set -e
cd "$(dirname "$0")"
WEB=$PWD/src/UI.actReceiptAudit.Web RUN=/tmp/actReceiptAudit PG=/usr/lib/postgresql/15/bin
PGPORT=55432 FCGIPORT=9087 HTTPPORT=${HTTPPORT:-8087}
need=""
for c in mono:mono-complete fastcgi-mono-server4:mono-fastcgi-server4 nginx:nginx-light $PG/initdb:postgresql; do
    command -v ${c%%:*} >/dev/null || need="$need ${c#*:}"
done
[ -z "$need" ] || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need; }
dotnet build "$WEB" -v q -nologo
mkdir -p $RUN/tmp
if [ ! -f $RUN/pg/PG_VERSION ]; then
    mkdir -p $RUN/pg && chown postgres $RUN/pg
    runuser -u postgres -- $PG/initdb -D $RUN/pg -A trust -E UTF8 --locale=C >/dev/null
fi
runuser -u postgres -- $PG/pg_ctl -D $RUN/pg status >/dev/null || runuser -u postgres -- $PG/pg_ctl -D $RUN/pg -l $RUN/pg/server.log -w start \
    -o "-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1 -c max_prepared_transactions=10" >/dev/null
psql="psql -h 127.0.0.1 -p $PGPORT -U postgres -q -v ON_ERROR_STOP=1"
$psql -tc "SELECT 1 FROM pg_database WHERE datname = 'account'" | grep -q 1 || $psql -c "CREATE DATABASE account"
PGOPTIONS="-c client_min_messages=warning" $psql -d account -f "$WEB/db/schema.sql" -f "$WEB/db/data.sql"
./stop.sh web
fastcgi-mono-server4 /applications=/:$WEB /socket=tcp:127.0.0.1:$FCGIPORT >$RUN/fcgi.log 2>&1 &
echo $! >$RUN/fcgi.pid
cat >$RUN/nginx.conf <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/tmp; fastcgi_temp_path $RUN/tmp; proxy_temp_path $RUN/tmp; uwsgi_temp_path $RUN/tmp; scgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$HTTPPORT;
        root $WEB;
        location / {
            fastcgi_pass 127.0.0.1:$FCGIPORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c $RUN/nginx.conf
for i in $(seq 60); do curl -sf -o /dev/null "http://127.0.0.1:$HTTPPORT/FrmactReceiptAudit_actPay/Default.aspx" && break; sleep 1; done
echo "A 類：http://127.0.0.1:$HTTPPORT/FrmactReceiptAudit_actPay/Default.aspx?MenuID=M01"
echo "B 類：http://127.0.0.1:$HTTPPORT/FrmactReceiptAudit_actPay/Default.aspx?MenuID=M02"
