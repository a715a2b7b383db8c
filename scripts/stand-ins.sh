#!/usr/bin/env bash
# Starts (start) or stops (stop) the stand-ins Portal.exe talks to, all on 127.0.0.1:
#   8701 update site (stubs/update-site and the built Iyond.Utility.dll, served from run/update-site
#        by python3 -m http.server)
#   8702 WebAttached web service (DocAttachedService in the IIS stand-in stubs/WebHost)
#   8703 JSON web API and attachment upload (stubs/webapi/server.py, files kept in run/received)
# and creates the database files from DAL/schema.sql when they are missing.
# Logs and pids go to run/. Expects a build (dotnet build Portal.sln) to exist.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/run
mkdir -p "$run"

stop() {
    for pid in "$run"/*.pid; do
        [ -e "$pid" ] || continue
        kill "$(cat "$pid")" 2>/dev/null
        rm -f "$pid"
    done
}

wait_port() {
    for _ in $(seq 1 60); do
        curl -s -o /dev/null "http://127.0.0.1:$1$2" && return 0
        sleep 1
    done
    echo "stand-in on port $1 did not start; see $run" >&2
    return 1
}

start() {
    stop
    mkdir -p "$root/DocAttachedService/App_Data" "$root/Portal/bin/Debug/Data"
    for db in "$root/DocAttachedService/App_Data/Server.db" "$root/Portal/bin/Debug/Data/Local.db"; do
        [ -e "$db" ] || sqlite3 "$db" < "$root/DAL/schema.sql"
    done
    rm -rf "$run/update-site" && cp -r "$root/stubs/update-site" "$run/update-site"
    cp "$root/stubs/Iyond.Utility/bin/Debug/Iyond.Utility.dll" "$run/update-site/" || return 1
    python3 -m http.server 8701 --bind 127.0.0.1 --directory "$run/update-site" > "$run/update-site.log" 2>&1 &
    echo $! > "$run/update-site.pid"
    python3 "$root/stubs/webapi/server.py" 8703 "$run/received" > "$run/webapi.log" 2>&1 &
    echo $! > "$run/webapi.pid"
    # The service's key check uses BaseBrivora, whose static controls need a display: $DISPLAY, else Xvfb.
    x="xvfb-run -a"
    [ -n "${DISPLAY:-}" ] && x=
    (MONO_IOMAP=all $x sh -c 'echo $$ > "$0"; exec mono "$1/stubs/WebHost/bin/Debug/WebHost.exe" 8702 /DocAttachedService "$1/DocAttachedService"' \
        "$run/webhost.pid" "$root" > "$run/webhost.log" 2>&1 &)
    wait_port 8701 /UpdateList.xml && wait_port 8703 / && wait_port 8702 "/DocAttachedService/WebAttached.asmx?WSDL"
}

case "${1:-start}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
