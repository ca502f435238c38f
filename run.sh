#!/usr/bin/env bash
# Starts the stand-ins of stubs/, runs the program the way its users start it, and stops the
# stand-ins when it ends:
#   ./run.sh SERVER DATABASE USER PASSWORD TRUSTED BDCONTAS BDREQUERIM PORT OPERATOR ACTION [ACTION ARGS]
here=$(cd "$(dirname "$0")" && pwd)
exe=$here/src/progSuporteTorvaDex/bin/Debug/net48/progSuporteTorvaDex.exe
[ -f "$exe" ] || dotnet build "$here/src/progSuporteTorvaDex" -v q --nologo || exit 1
bash "$here/stubs/start.sh" "${6:-BDContas}" "${7:-BDRequerim}" || exit 1
trap 'bash "$here/stubs/stop.sh"' EXIT
export LANG=pt_BR.UTF-8 MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then
    mono "$exe" "$@"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe" "$@"
fi
