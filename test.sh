#!/bin/bash
# Starts the host (stubs/start-host.sh), builds ADA and runs its tests under Xvfb.
set -e
cd "$(dirname "$0")"
stubs/start-host.sh
export XDG_CONFIG_HOME="$(mktemp -d)"
xvfb-run -a dotnet test tests/ADA.Tests.csproj "$@"
