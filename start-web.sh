#!/usr/bin/env bash
# Builds the web app and starts it on http://127.0.0.1:5080 against the sample data of the
# PrireNia stand-in (stubs/PrireNia/sample). AdminConfig.xml is written beside the built dll from
# AdminConfig.xml.template when there is none yet; a restart keeps what the admin pages saved
# (delete the file to start over). OSA_USER / OSA_PASS set the configured login of a new file
# (default: the sample's SuperUser); a wrong OSA_PASS shows the login retry loop in the log.
# The log is bin/Debug/net10.0/Log/OSA-Application.log. Stop with Ctrl+C.
# The static files are served from the project's wwwroot (a build does not copy them to bin).
set -euo pipefail
cd "$(dirname "$0")"
ROOT="$(pwd)"

APP_DIR="$ROOT/001_ZaltaVel/src/ZaltaVel/OSA/App"
BIN="$APP_DIR/bin/Debug/net10.0"
DATA="$ROOT/stubs/PrireNia/sample"
OSA_USER="${OSA_USER:-admin@example.com}"
OSA_PASS="${OSA_PASS:-sample-admin}"
OSA_URL="${OSA_URL:-http://127.0.0.1:5080}"

dotnet build "$APP_DIR/ZaltaVel.OSA.App.csproj" -c Debug -nologo -v quiet

# XML-escapes a value, then escapes it for a sed replacement with | as the delimiter.
val() { printf '%s' "$1" | sed -e 's/&/\&amp;/g' -e 's/</\&lt;/g' -e 's/>/\&gt;/g' -e 's/[\\|&]/\\&/g'; }

if [ ! -f "$BIN/AdminConfig.xml" ]; then
  sed -e "s|<ApiEndpoint>[^<]*</ApiEndpoint>|<ApiEndpoint>$(val "file://${DATA// /%20}")</ApiEndpoint>|" \
      -e "s|<User */>|<User></User>|" -e "s|<User>[^<]*</User>|<User>$(val "$OSA_USER")</User>|" \
      -e "s|<Pass */>|<Pass></Pass>|" -e "s|<Pass>[^<]*</Pass>|<Pass>$(val "$OSA_PASS")</Pass>|" \
      -e "s|<UseHttps>[^<]*</UseHttps>|<UseHttps>false</UseHttps>|" \
      -e "s|<string>{url}</string>|<string>$(val "$OSA_URL")</string>|" \
      "$BIN/AdminConfig.xml.template" > "$BIN/AdminConfig.xml"
fi

cd "$BIN"
exec dotnet ZaltaVel.OSA.App.dll --webroot "$APP_DIR/wwwroot"
