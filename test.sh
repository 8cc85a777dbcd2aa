#!/usr/bin/env bash
# Builds every part and runs all tests: the web app's (dotnet test) and the setup's (xunit under Mono).
set -euo pipefail
cd "$(dirname "$0")"

dotnet test 001_ZaltaVel/tests/ZaltaVel.OSA.App.Tests/ZaltaVel.OSA.App.Tests.csproj

# --- setup (002_ZaltaVelSetup) ---
