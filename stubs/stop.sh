#!/usr/bin/env bash
# Stops the stand-ins that stubs/start.sh started.
here=$(cd "$(dirname "$0")" && pwd)
data=${STANDIN_DATA:-$here/../.standin-data}
[ -f "$data/pids" ] || exit 0
kill $(cat "$data/pids") 2>/dev/null
rm -f "$data/pids"
exit 0
