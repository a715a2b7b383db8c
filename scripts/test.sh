#!/usr/bin/env bash
# The README's test command: installs what is missing, builds every part, starts the stand-ins,
# runs each tests/*.Tests assembly under Mono on one Xvfb display, and prints "N passed, N failed".
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
scripts/build.sh || exit 1
# One X server for the service and every test run; -displayfd lets Xvfb itself take a free display.
mkdir -p "$root/run"
rm -f "$root/run/display"
Xvfb -displayfd 3 -noreset -nolisten tcp -screen 0 1024x768x24 3>"$root/run/display" 2>"$root/run/xvfb.log" &
xvfb=$!
trap '"$root/scripts/stand-ins.sh" stop; kill $xvfb' EXIT
for _ in $(seq 1 30); do [ -s "$root/run/display" ] && break; sleep 1; done
[ -s "$root/run/display" ] || { echo "Xvfb did not start; see run/xvfb.log" >&2; exit 1; }
export DISPLAY=:$(cat "$root/run/display")
scripts/stand-ins.sh start || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0
failed=0
for dll in tests/*/bin/Debug/*.Tests.dll; do
    name=$(basename "$dll" .dll)
    xml="$root/run/$name.xml"
    rm -f "$xml"
    (cd "$(dirname "$dll")" && MONO_IOMAP=all timeout 1200 mono "$runner" "$name.dll" -noshadow -xml "$xml")
    counts=$(python3 -c 'import sys, xml.etree.ElementTree as t
a = t.parse(sys.argv[1]).getroot().find("assembly")
print(int(a.get("passed")), int(a.get("failed")) + int(a.get("errors")))' "$xml" 2>/dev/null) || counts="0 1"
    passed=$((passed + ${counts% *}))
    failed=$((failed + ${counts#* }))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
