#!/usr/bin/env bash
# Stand-in for the MFP's panel browser and scan sender (the device cannot be had). It plays one
# scan-to-fax session against a running ZaltaVel OSA web app, with the request headers the app
# reads (X-MFP-DeviceId, X-MFP-SessionId, ...), and prints what came back at each step:
# Entrypoint GET and POST (the job settable elements), Main, the fax parameters POST, the scan
# settings from the paramsurl of ExecuteJob, the status page, the PDF upload, the event URL and
# /Status/{jobId} polled to a terminal status. It stops early, printing the page, when the app
# sends the panel elsewhere (error page, NoConfig, NotMfp).
#
# usage: stubs/Mfp/mfp-panel.sh [app-url] [pdf-file]
#   app-url   default $MFP_APP_URL, else http://127.0.0.1:5080
#   pdf-file  the "scanned" document; default a one-page PDF made here
# env: MFP_DEVICE_ID ("sn<serial>sharp <model>"), MFP_SESSION_ID (default random),
#      MFP_DEVICE_IP, FAX_NUMBERS (comma separated), FAX_NAMES (comma separated),
#      FAX_SUBJECT, FAX_EMAIL, FAX_DUPLEX ("Simplex" or "Duplex"), MFP_NO_HEADERS=1 (plain browser)
set -euo pipefail

APP=${1:-${MFP_APP_URL:-http://127.0.0.1:5080}}
APP=${APP%/}
PDF=${2:-}
DEVICE_ID=${MFP_DEVICE_ID:-sn0123456789sharp mx-3071}
SESSION_ID=${MFP_SESSION_ID:-$(od -An -N12 -tx1 /dev/urandom | tr -d ' \n')}
FAX_NUMBERS=${FAX_NUMBERS:-555-0100}
FAX_NAMES=${FAX_NAMES:-Front Desk}
FAX_SUBJECT=${FAX_SUBJECT:-Scanned on the MFP}
FAX_EMAIL=${FAX_EMAIL:-}
FAX_DUPLEX=${FAX_DUPLEX:-Simplex}
# What the MFP's GetJobSettableElements answers: scan duplex mode and direction, default and list.
ELEMENTS='{"SCAN":{"DuplexMode":{"default":"simplex","list":["simplex","duplex"]},"DuplexDir":{"default":"book","list":["book","tablet"]}}}'

WORK=$(mktemp -d)
trap 'rm -rf "$WORK"' EXIT
JAR=$WORK/cookies
HEADERS=(-H "X-MFP-DeviceId: $DEVICE_ID" -H "X-MFP-SessionId: $SESSION_ID" -H "X-MFP-PanelSize: WVGA"
         -H "X-MFP-OSAVersion: 5.0" -H "X-MFP-Alternative: false")
[ -n "${MFP_DEVICE_IP:-}" ] && HEADERS+=(-H "X-MFP-DeviceIp: $MFP_DEVICE_IP")
[ "${MFP_NO_HEADERS:-}" = 1 ] && HEADERS=()

step() { printf '\n== %s\n' "$*"; }

# panel URL [curl args]: a request of the panel browser (redirects followed, cookies kept); the
# body goes to $WORK/page, "<http code> <final url>" to stdout.
panel() { curl -sS -L -b "$JAR" -c "$JAR" "${HEADERS[@]}" -o "$WORK/page" -w '%{http_code} %{url_effective}' "$@"; }

# The page as the panel shows it: text without tags and scripts.
page_text() {
    sed -e '/<title>/d' -e '/<script.*<\/script>/d' -e '/<script/,/<\/script>/d' -e 's/<[^>]*>//g' \
        -e 's/&amp;/\&/g; s/&lt;/</g; s/&gt;/>/g; s/&quot;/"/g; s/&#x27;/'"'"'/g; s/&hellip;/.../g' \
        -e 's/^[[:space:]]*//' "$WORK/page" | sed '/^$/d'
}

# js_var NAME: the string a page script assigns to "var NAME".
js_var() { sed -n 's/.*var '"$1"' = "\([^"]*\)";.*/\1/p' "$WORK/page" | sed 's/\\u0026/\&/g; s/\\u002B/+/g' | head -n1; }

# json_value KEY FILE: a string value of the flat JSON document in FILE.
json_value() { sed -n 's/.*"'"$1"'":"\([^"]*\)".*/\1/p' "$2"; }

token() { sed -n 's/.*name="__RequestVerificationToken"[^>]*value="\([^"]*\)".*/\1/p' "$WORK/page" | head -n1; }

# Ends the session when the app sent the panel anywhere but EXPECTED.
expect_page() {
    local result=$1 expected=$2
    echo "HTTP ${result%% *} ${result#* }"
    case "${result#* }" in
        *"$expected"*) ;;
        *) echo "-- the app sent the panel to ${result#* }:"; page_text; exit 0 ;;
    esac
}

json_string() { local s=${1//\\/\\\\}; printf '"%s"' "${s//\"/\\\"}"; }
json_list() {
    local IFS=, out="" item
    for item in $1; do out+="${out:+,}$(json_string "$item")"; done
    printf '[%s]' "$out"
}

step "Panel opens the app: GET $APP/Entrypoint (device $DEVICE_ID, session $SESSION_ID)"
result=$(panel "$APP/Entrypoint")
expect_page "$result" "/Entrypoint"
for _ in $(seq 1 40); do
    grep -q INIT_IN_PROGRESS "$WORK/page" || break
    echo "-- the app is starting; posting INIT_IN_PROGRESS as the page does"
    sleep 3
    result=$(panel "$APP/Entrypoint" --data-urlencode "__RequestVerificationToken=$(token)" \
        --data-urlencode "JobSettableElements=INIT_IN_PROGRESS")
    expect_page "$result" "/Entrypoint"
done
page_text

step "GetJobSettableElements answered; the page posts it: POST $APP/Entrypoint"
echo "JobSettableElements=$ELEMENTS"
result=$(panel "$APP/Entrypoint" --data-urlencode "__RequestVerificationToken=$(token)" \
    --data-urlencode "JobSettableElements=$ELEMENTS")
expect_page "$result" "/Main/"
page_text
FAXPARAM_URL=$(js_var faxParamUrl)
EXECUTE_URL=$(js_var requestExecuteJobUrl)
STATUS_PAGE=$(js_var statusPageUrl)
JOB_ID=${FAXPARAM_URL##*/}
echo "-- job $JOB_ID; ExecuteJob URL: $EXECUTE_URL"

step "Send: POST $APP$FAXPARAM_URL"
DIRECTION=None
[ "$FAX_DUPLEX" = Duplex ] && DIRECTION=Book
BODY="{\"FaxNumbers\":$(json_list "$FAX_NUMBERS"),\"RecipientNames\":$(json_list "$FAX_NAMES"),\"Subject\":$(json_string "$FAX_SUBJECT"),\"FeedbackEmail\":$(json_string "$FAX_EMAIL"),\"DuplexMode\":\"$FAX_DUPLEX\",\"DuplexDirection\":\"$DIRECTION\"}"
echo "$BODY"
code=$(curl -sS -b "$JAR" "${HEADERS[@]}" -H "Content-Type: application/json" -o "$WORK/reply" -w '%{http_code}' --data-binary "$BODY" "$APP$FAXPARAM_URL")
echo "HTTP $code $(cat "$WORK/reply")"
[ "$code" = 200 ] || exit 1

PARAMS_URL=${EXECUTE_URL##*paramsurl=}
PARAMS_URL=${PARAMS_URL%%&*}
PARAMS_URL=$(printf '%b' "${PARAMS_URL//%/\\x}")
step "ExecuteJob: the MFP reads its scan settings from paramsurl: GET $PARAMS_URL"
code=$(curl -sS -o "$WORK/settings" -w '%{http_code}' "$PARAMS_URL")
echo "HTTP $code $(cat "$WORK/settings")"
UPLOAD_URL=$(json_value HttpUrl "$WORK/settings")
FILE_NAME=$(json_value FileName "$WORK/settings")
EVENT_URL=$(json_value filetransferredUrl "$WORK/settings")

MFP_JOB_ID=mfp$RANDOM
step "ExecuteJobCallback: the panel goes to GET $APP$STATUS_PAGE?mfpJobId=$MFP_JOB_ID"
result=$(panel "$APP$STATUS_PAGE?mfpJobId=$MFP_JOB_ID")
expect_page "$result" "$STATUS_PAGE"
page_text

if [ -z "$PDF" ]; then
    PDF=$WORK/scan.pdf
    printf '%s\n' '%PDF-1.4' '1 0 obj <</Type /Catalog /Pages 2 0 R>> endobj' \
        '2 0 obj <</Type /Pages /Kids [3 0 R] /Count 1>> endobj' \
        '3 0 obj <</Type /Page /Parent 2 0 R /MediaBox [0 0 612 792]>> endobj' \
        'trailer <</Root 1 0 R>>' '%%EOF' > "$PDF"
fi
step "The MFP sends the scan: POST $UPLOAD_URL ($FILE_NAME, $(wc -c < "$PDF") bytes)"
code=$(curl -sS -o "$WORK/reply" -w '%{http_code}' -F "file=@$PDF;filename=$FILE_NAME;type=application/pdf" "$UPLOAD_URL")
echo "HTTP $code $(cat "$WORK/reply")"

step "File transferred: GET $EVENT_URL"
curl -sS -o /dev/null -w 'HTTP %{http_code}\n' "$EVENT_URL"

step "The status page polls GET $APP/Status/$JOB_ID"
last=""
for _ in $(seq 1 60); do
    status=$(curl -sS -b "$JAR" "${HEADERS[@]}" "$APP/Status/$JOB_ID")
    [ "$status" != "$last" ] && echo "$status"
    last=$status
    # A redirect (6th field) comes only with a terminal status.
    [ "$(tr -cd '|' <<< "$status" | wc -c)" -ge 5 ] && exit 0
    sleep 1
done
echo "-- no terminal status after 60 s"
exit 1
