#!/usr/bin/env bash
# Builds everything (the library, the stand-ins in stubs/, the tests and the example) and runs the tests
# under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Obrotro.Settings.sln
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
