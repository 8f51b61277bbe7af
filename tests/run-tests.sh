#!/usr/bin/env bash
# Builds the program and its tests, runs the tests under Mono, and ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/TalbeNia.Tests/TalbeNia.Tests.csproj -nologo -v q || exit 1
out=tests/TalbeNia.Tests/bin/Debug/net48
mkdir -p obj/unit && gcc -shared -fPIC -O2 -o obj/unit/ptyioctl.so stubs/unit/ptyioctl.c -ldl || exit 1
export MONO_IOMAP=all LD_PRELOAD=$PWD/obj/unit/ptyioctl.so
# A home of its own keeps the registry and the record folder of the tests apart from the user's.
export HOME=$(mktemp -d)
runner=(mono "$out/xunit.console.exe" "$out/TalbeNia.Tests.dll" -noappdomain -noshadow "$@")
if [ -z "${DISPLAY:-}" ]; then runner=(xvfb-run -a "${runner[@]}"); fi
"${runner[@]}" 2>&1 | tee "$HOME/result.txt"
status=${PIPESTATUS[0]}
summary=$(grep -E "Total: [0-9]+" "$HOME/result.txt" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((${total:-0} - ${failed:-0} - ${skipped:-0})) passed, $((${failed:-0} + ${errors:-0})) failed"
exit $status
