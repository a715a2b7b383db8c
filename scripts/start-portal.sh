#!/usr/bin/env bash
# The README's start command: builds, starts the stand-ins (scripts/stand-ins.sh), then runs
# Portal.exe from its own folder in Xvfb (on $DISPLAY instead when one is set). The stand-ins stop
# when Portal.exe ends.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
scripts/build.sh || exit 1
trap '"$root/scripts/stand-ins.sh" stop' EXIT
scripts/stand-ins.sh start || exit 1
cd Portal/bin/Debug
if [ -n "${DISPLAY:-}" ]; then
    MONO_IOMAP=all mono Portal.exe
else
    MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" mono Portal.exe
fi
