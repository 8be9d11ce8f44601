#!/usr/bin/env bash
# Stops what ./start.sh started from RUN_DIR (run): nginx, fastcgi-mono-server4 and the SQL Server
# stand-in, each by its process id.
cd "$(dirname "$0")"
RUN_DIR=${RUN_DIR:-run}
for name in nginx fastcgi standin; do
	[ -s "$RUN_DIR/$name.pid" ] || continue
	pid=$(cat "$RUN_DIR/$name.pid")
	kill "$pid" 2>/dev/null
	for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
	kill -9 "$pid" 2>/dev/null
	rm -f "$RUN_DIR/$name.pid"
done
