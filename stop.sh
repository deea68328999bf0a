#!/usr/bin/env bash
# 停止 start.sh 啟動的網站；不帶參數時也停止 PostgreSQL
RUN=/tmp/actReceiptAudit
[ -f $RUN/nginx.pid ] && kill "$(cat $RUN/nginx.pid)" 2>/dev/null
[ -f $RUN/fcgi.pid ] && kill "$(cat $RUN/fcgi.pid)" 2>/dev/null
rm -f $RUN/nginx.pid $RUN/fcgi.pid
[ "$1" = web ] || runuser -u postgres -- /usr/lib/postgresql/15/bin/pg_ctl -D $RUN/pg -w stop >/dev/null 2>&1
true
