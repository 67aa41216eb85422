#!/usr/bin/env bash
# Builds the example host, lays the sample location database and profiles beside it, and starts it.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj
out=example/bin/Debug/net48
mkdir -p "$out/GUIPlugins/LocationDB"
rm -f "$out/GUIPlugins/LocationDB/CTW Test DB.mdb"
python3 -c 'import sqlite3, sys; sqlite3.connect(sys.argv[1]).executescript(open(sys.argv[2]).read() + open(sys.argv[3]).read())' \
	"$out/GUIPlugins/LocationDB/CTW Test DB.mdb" src/LocationDB.sql stubs/data/LocationDB-sample.sql
rm -rf "$out/Profiles" && cp -r stubs/data/Profiles "$out/Profiles"
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then mono "$out/Example.exe"; else xvfb-run -a mono "$out/Example.exe"; fi
