#!/usr/bin/env bash
# Starts the demo portal: builds the kernel, lays it into the site's bin, then starts the SQL
# Server stand-in, fastcgi-mono-server4 and nginx on 127.0.0.1, waits until the first page
# answers and prints its URL. Stop it with ./stop.sh (the same RUN_DIR).
# Settings (environment): PORT (nginx, 8080), FASTCGI_PORT (9000), DB_PORT (1433),
# SITE_DIR (site), RUN_DIR (run: process ids, logs, nginx.conf).
set -u
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
DB_PORT=${DB_PORT:-1433}
SITE_DIR=$(realpath "${SITE_DIR:-site}")
RUN_DIR=${RUN_DIR:-run}
mkdir -p "$RUN_DIR"
RUN_DIR=$(realpath "$RUN_DIR")
if ls "$RUN_DIR"/*.pid >/dev/null 2>&1; then
	echo "already started from $RUN_DIR: ./stop.sh first"
	exit 1
fi

dotnet build src/MelraLin.csproj -nologo -v quiet >"$RUN_DIR/build.log" 2>&1 || { cat "$RUN_DIR/build.log"; exit 1; }
mkdir -p "$SITE_DIR/bin"
cp src/bin/Debug/net48/MelraLin.dll "$SITE_DIR/bin/"

python3 stubs/sqlserver_standin.py --port "$DB_PORT" --schema db/schema.sql --seed db/seed.sql >"$RUN_DIR/standin.log" 2>&1 &
echo $! >"$RUN_DIR/standin.pid"

MONO_IOMAP=all PORTAL_DB_SERVER="127.0.0.1,$DB_PORT" fastcgi-mono-server4 /applications=/Portal:"$SITE_DIR"/ \
	/socket=tcp:127.0.0.1:"$FASTCGI_PORT" >"$RUN_DIR/fastcgi.log" 2>&1 &
echo $! >"$RUN_DIR/fastcgi.pid"

mkdir -p "$RUN_DIR/nginx"
cat >"$RUN_DIR/nginx.conf" <<CONF
daemon off;
pid $RUN_DIR/nginx/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events {}
http {
	access_log $RUN_DIR/nginx/access.log;
	client_body_temp_path $RUN_DIR/nginx/body;
	fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
	proxy_temp_path $RUN_DIR/nginx/proxy;
	uwsgi_temp_path $RUN_DIR/nginx/uwsgi;
	scgi_temp_path $RUN_DIR/nginx/scgi;
	server {
		listen 127.0.0.1:$PORT;
		location /Portal/ {
			include /etc/nginx/fastcgi_params;
			fastcgi_index default.aspx;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME $SITE_DIR\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
		}
	}
}
CONF
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR/nginx" >"$RUN_DIR/nginx/start.log" 2>&1 &
echo $! >"$RUN_DIR/nginx.pid"

url="http://127.0.0.1:$PORT/Portal/default.aspx"
for _ in $(seq 120); do
	if [ "$(curl -s -o /dev/null -w '%{http_code}' "$url")" = 200 ]; then
		echo "$url"
		exit 0
	fi
	sleep 0.5
done
echo "the portal did not answer at $url; see $RUN_DIR"
./stop.sh
exit 1
