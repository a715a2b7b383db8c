#!/usr/bin/env bash
# Installs what is missing and builds every part: the native stand-ins first (the TORDALOR
# projects copy them next to their assemblies), then Portal.sln.
set -u
cd "$(dirname "$0")/.."
scripts/install.sh || exit 1
make -s -C stubs/native || exit 1
dotnet build Portal.sln -nologo -v q -clp:ErrorsOnly
