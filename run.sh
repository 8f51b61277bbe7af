#!/usr/bin/env bash
# Builds and starts TalbeNia under Mono with the unit stand-in on port 9, or the next number that
# no /dev/ttyS device has (stubs/unit), under Xvfb when there is no display. Extra arguments go to the program (e.g. a .dvr file to replay).
set -euo pipefail
# A recording given by a path from where the command was typed: made absolute for the cd below.
args=(); for arg in "$@"; do args+=("$(realpath -m -- "$arg")"); done
cd "$(dirname "$0")"
dotnet build TalbeNia.csproj -nologo -v q
out=$PWD/bin/Debug/net48
mkdir -p obj/unit
gcc -shared -fPIC -O2 -o obj/unit/ptyioctl.so stubs/unit/ptyioctl.c -ldl
port=9; while [ -e /dev/ttyS$port ] || [ -L /dev/ttyS$port ]; do port=$((port + 1)); done
echo "Unit stand-in on /dev/ttyS$port"
python3 stubs/unit/units.py --port $port --dir "$out" > obj/unit/units.log 2>&1 &
units=$!
trap 'kill $units 2>/dev/null || true' EXIT
until grep -q READY obj/unit/units.log; do sleep 0.2; kill -0 $units; done
cd "$out"
export MONO_IOMAP=all LD_PRELOAD=$PWD/../../../obj/unit/ptyioctl.so
if [ -z "${DISPLAY:-}" ]; then
  xvfb-run -a -s "-screen 0 1400x900x24" mono TalbeNia.exe "${args[@]}"
else
  mono TalbeNia.exe "${args[@]}"
fi
