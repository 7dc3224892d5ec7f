#!/usr/bin/env bash
# ./run.sh test   installs what is missing, starts MariaDB and the site, builds and runs the tests
# ./run.sh start  starts MariaDB and the site on 127.0.0.1:8080 (fastcgi-mono-server4 behind nginx)
# ./run.sh stop   stops the site
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/.run PORT=8080 FASTCGI_PORT=9123

install() {
	local packages="mono-devel mono-fastcgi-server4 nginx-light mariadb-server"
	dpkg -s $packages >/dev/null 2>&1 && return
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
}

database() {
	mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
	mysql -e "CREATE DATABASE IF NOT EXISTS autoprov;
		CREATE USER IF NOT EXISTS 'autoprov'@'127.0.0.1' IDENTIFIED BY 'autoprov';
		GRANT ALL ON autoprov.* TO 'autoprov'@'127.0.0.1';"
	mysql autoprov < db/schema.sql
}

stop() {
	for name in nginx fastcgi; do
		[ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
		rm -f "$RUN/$name.pid"
	done
}

start() {
	install
	database
	dotnet build src/Backend.csproj -nologo -v q
	stop
	mkdir -p "$RUN"
	fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FASTCGI_PORT </dev/null >"$RUN/fastcgi.log" 2>&1 &
	echo $! >"$RUN/fastcgi.pid"
	cat >"$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
	access_log off;
	server {
		listen 127.0.0.1:$PORT;
		root $ROOT/web;
		location / {
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
CONF
	nginx -c "$RUN/nginx.conf" </dev/null >>"$RUN/nginx.log" 2>&1 &
	for _ in $(seq 60); do
		curl -sf -o /dev/null "http://127.0.0.1:$PORT/license.aspx" && { echo "site on http://127.0.0.1:$PORT/"; return; }
		sleep 1
	done
	echo "the site did not start: see $RUN/fastcgi.log" >&2
	return 1
}

case "${1:-}" in
	start) start ;;
	stop) stop ;;
	test)
		start
		trap stop EXIT
		dotnet test tests/Backend.Tests -nologo | tee "$RUN/test.log"
		sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$RUN/test.log"
		;;
	*) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
