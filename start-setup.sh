#!/usr/bin/env bash
# Starts the setup wizard (002_ZaltaVelSetup) with Mono, as root, under xvfb-run when there is no display.
set -euo pipefail
cd "$(dirname "$0")"

if [ "$(id -u)" -ne 0 ]; then
  echo "start-setup.sh: run as root (the setup writes HKLM in Mono's registry)." >&2
  exit 1
fi

dotnet build 002_ZaltaVelSetup/src/ZaltaVel.Setup.csproj -nologo -v quiet -clp:ErrorsOnly
exe=002_ZaltaVelSetup/src/bin/Debug/net48/ZaltaVel.Setup.exe

# Windows always has the Winlogon key that the setup's admin check opens; Mono's registry does not.
csharp stubs/WindowsRegistry/CreateWinlogonKey.cs </dev/null

# Windows host stand-ins (stubs/ServiceControlManager, Sc, AccountManagement): the setup runs the sc.exe
# on the PATH, in C:\Windows\System32, which Mono takes as a folder below the current one (so the
# setup runs in its bin folder); local accounts come from the accounts file.
export PATH="$PWD/stubs/Sc/bin:$PATH" LOCAL_ACCOUNTS_FILE="$PWD/stubs/AccountManagement/accounts.txt"
cd "$(dirname "$exe")" && exe="$PWD/$(basename "$exe")" && mkdir -p "C:/Windows/System32"
command -v xdg-open >/dev/null || echo "start-setup.sh: Open In Browser needs Debian's xdg-utils." >&2

# The setup's paths use backslashes.
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$exe"
else
  exec xvfb-run -a -s "-screen 0 1024x768x24" mono "$exe"
fi
