#!/usr/bin/env bash
# Installs from Debian's packages what a fresh machine lacks to build and run this project:
# Mono (with WinForms, System.Web and SQLite), libgdiplus, Xvfb, sqlite3, gcc/make, python3, curl.
set -u
pkgs="mono-complete libgdiplus libmono-sqlite4.0-cil xvfb xauth sqlite3 gcc make python3 curl ca-certificates"
missing=""
for p in $pkgs; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null || exit 1
fi
command -v dotnet >/dev/null || { echo "the dotnet SDK is needed on PATH" >&2; exit 1; }
