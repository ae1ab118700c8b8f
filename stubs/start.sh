#!/usr/bin/env bash
# Stand-in for SQL Server: starts PostgreSQL 15 (as user postgres, private data folder, 127.0.0.1)
# with the road-network database of roads.sql, then the TDS listener in front of it, and waits until
# it accepts connections. `bash stubs/start.sh stop` stops both.
# Settings: TDS_PORT (the port in SpreadConvert's App.config), PG_PORT, STANDIN_DIR.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
TDS_PORT=${TDS_PORT:-14330}
PG_PORT=${PG_PORT:-54329}
state=${STANDIN_DIR:-${TMPDIR:-/tmp}/spreadconvert-standin}
export PATH=$PATH:/usr/lib/postgresql/15/bin
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ -f "$state/tds.pid" ]; then kill "$(cat "$state/tds.pid")" 2>/dev/null || true; rm -f "$state/tds.pid"; fi
if [ -d "$state/pg" ]; then as_pg pg_ctl -D "$state/pg" -m fast stop >/dev/null 2>&1 || true; fi
[ "${1:-}" = stop ] && exit 0

rm -rf "$state"
mkdir -p "$state"
[ "$(id -u)" = 0 ] && chown postgres "$state"
as_pg initdb -D "$state/pg" -A trust -U postgres >/dev/null
as_pg pg_ctl -D "$state/pg" -l "$state/pg.log" -w \
    -o "-p $PG_PORT -k $state -c listen_addresses=127.0.0.1" start >/dev/null
psql -h 127.0.0.1 -p "$PG_PORT" -U postgres -qc 'CREATE DATABASE roads'
psql -h 127.0.0.1 -p "$PG_PORT" -U postgres -d roads -q -v ON_ERROR_STOP=1 -f "$here/roads.sql"

dotnet build "$here/SqlServerStandIn" -c Release -o "$state/bin" -v q -nologo >"$state/build.log" || { cat "$state/build.log"; exit 1; }
nohup dotnet "$state/bin/SqlServerStandIn.dll" "$TDS_PORT" \
    "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=roads" >"$state/tds.log" 2>&1 &
echo $! >"$state/tds.pid"
for _ in $(seq 100); do
    if (exec 3<>"/dev/tcp/127.0.0.1/$TDS_PORT") 2>/dev/null; then echo "SQL Server stand-in on 127.0.0.1:$TDS_PORT"; exit 0; fi
    sleep 0.2
done
echo "SQL Server stand-in did not start; see $state/tds.log" >&2
exit 1
