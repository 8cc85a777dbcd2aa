#!/usr/bin/env bash
# Builds every part and runs all tests: the web app's (dotnet test) and the setup's (xunit under Mono).
set -euo pipefail
cd "$(dirname "$0")"

dotnet test 001_ZaltaVel/tests/ZaltaVel.OSA.App.Tests/ZaltaVel.OSA.App.Tests.csproj

# --- setup (002_ZaltaVelSetup) ---
dotnet build 002_ZaltaVelSetup/tests/ZaltaVel.Setup.Tests/ZaltaVel.Setup.Tests.csproj -nologo
# PATH: the sc.exe stand-in that the service tests run (as start-setup.sh does).
PATH="$PWD/stubs/Sc/bin:$PATH" MONO_REGISTRY_PATH="$(mktemp -d)" xvfb-run -a -s "-screen 0 1024x768x24" \
  mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  002_ZaltaVelSetup/tests/ZaltaVel.Setup.Tests/bin/Debug/net48/ZaltaVel.Setup.Tests.dll
