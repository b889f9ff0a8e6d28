#!/bin/bash
# Starts the host (stubs/start-host.sh), builds ADA and starts it on the current display.
set -e
cd "$(dirname "$0")"
stubs/start-host.sh
dotnet build src/ADA.csproj -nologo -v q
exec mono src/bin/Debug/net48/ADA.exe
