#!/usr/bin/env bash
# Builds and starts, in the background, the stand-ins of stubs/ for the services the program talks
# to and that can't be had here (see README). Each keeps its data in $STANDIN_DATA/<name>.
#   bash stubs/start.sh [BDCONTAS] [BDREQUERIM]     (the database names the program is given)
# bash stubs/stop.sh stops them.
set -e
here=$(cd "$(dirname "$0")" && pwd)
data=${STANDIN_DATA:-$here/../.standin-data}
mkdir -p "$data"
data=$(cd "$data" && pwd)
schema=$here/../src/progSuporteTorvaDex/Schema

wait_port() {
    for _ in $(seq 1 150); do
        (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "stand-in on port $1 did not start (see $data/*.log)" >&2
    return 1
}

start() {
    local name=$1 port=$2
    shift 2
    [ -d "$here/$name" ] || return 0
    dotnet build "$here/$name" -c Release -v q --nologo > "$data/$name.build.log" 2>&1 || { cat "$data/$name.build.log" >&2; return 1; }
    mkdir -p "$data/$name"
    nohup dotnet "$here/$name/bin/Release/net10.0/$name.dll" --data "$data/$name" --port "$port" "$@" > "$data/$name.log" 2>&1 &
    echo $! >> "$data/pids"
    wait_port "$port"
}

start SqlServerStandIn "${SQL_PORT:-1433}" --run "${1:-BDContas}=$schema/BDContas.sql" --run "${2:-BDRequerim}=$schema/BDRequerim.sql"
start FieldApiStandIn "${FIELD_PORT:-5080}"
start GeocodingStandIn "${GEOCODING_PORT:-5081}"
start CieloStandIn "${CIELO_PORT:-5082}"
start AppNotificationStandIn "${NOTIFICATION_PORT:-5083}"
start CollectionStandIn "${COLLECTION_PORT:-5084}"
if /usr/bin/python3 -c "import aiosmtpd" 2>/dev/null; then
    mkdir -p "$data/smtp"
    nohup /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:${SMTP_PORT:-2525}" -c aiosmtpd.handlers.Mailbox "$data/smtp/mail" > "$data/smtp.log" 2>&1 &
    echo $! >> "$data/pids"
    wait_port "${SMTP_PORT:-2525}"
fi
