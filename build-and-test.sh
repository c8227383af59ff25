#!/usr/bin/env bash
# Builds every part, then runs both test projects: net10.0 with dotnet test, net48 under mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Browser.sln
dotnet test tests/Tests.Net10/Tests.Net10.csproj --no-build
cd tests/Tests.Net48/bin/Debug/net48
MONO_IOMAP=all xvfb-run -a mono xunit.console.exe Tests.Net48.exe
