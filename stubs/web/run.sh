#!/usr/bin/env bash
# Runs a command against the web stand-in (a local stand-in for the outside web services, not the
# real services), so that its HTTP and HTTPS traffic is answered on this machine from a data folder.
#
#   bash stubs/web/run.sh CMD [ARGS...]        (from any folder)
#
# Builds the stand-in when its sources are newer than its build (this and every restore or build
# happen before the proxy is set: registry traffic must not pass through it), starts it on
# 127.0.0.1, waits until it listens, runs CMD with http_proxy/HTTP_PROXY and https_proxy/HTTPS_PROXY
# pointing at it and SSL_CERT_FILE (and CURL_CA_BUNDLE) at the CA it made, then stops it by its
# process id, also when CMD fails, and exits with CMD's status. NO_PROXY is set to localhost,
# 127.0.0.1 and ::1, so local servers are reached directly. CMD also gets WEBSTUB_URL (the proxy's
# URL) and WEBSTUB_CA (the CA's PEM file). Run .NET programs with --no-build under it.
#
# Settings (environment variables):
#   WEBSTUB_DATA  the data folder (default: data/ beside this script)
#   WEBSTUB_PORT  the port to listen on (default: a free one)
#   WEBSTUB_LOG   a file to append the stand-in's log to, one line per request (default: no log)
set -u
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
if [ $# -eq 0 ]; then
  echo "usage: bash $0 CMD [ARGS...]" >&2
  exit 2
fi
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 DOTNET_SKIP_FIRST_TIME_EXPERIENCE=1

tmp="$(mktemp -d "${TMPDIR:-/tmp}/webstub.XXXXXX")"
pid=
cleanup() {
  if [ -n "$pid" ]; then
    kill "$pid" 2>/dev/null
    wait "$pid" 2>/dev/null
  fi
  rm -rf "$tmp"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

dll="$here/bin/WebStub.dll"
if [ ! -f "$dll" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
  if ! dotnet build "$here/WebStub.csproj" -c Release -o "$here/bin" -nologo -v q -clp:NoSummary >"$tmp/build.log" 2>&1; then
    cat "$tmp/build.log" >&2
    echo "run.sh: the web stand-in did not build" >&2
    exit 1
  fi
fi

data="${WEBSTUB_DATA:-$here/data}"
if ! WEBSTUB_DATA="$(cd "$data" 2>/dev/null && pwd)"; then
  echo "run.sh: no data folder $data" >&2
  exit 1
fi
export WEBSTUB_DATA
log="${WEBSTUB_LOG:-$tmp/stand-in.log}"
dotnet "$dll" "$tmp" </dev/null >>"$log" 2>&1 &
pid=$!
for _ in $(seq 600); do
  [ -f "$tmp/port" ] && break
  if ! kill -0 "$pid" 2>/dev/null; then
    pid=
    cat "$log" >&2
    echo "run.sh: the web stand-in did not start" >&2
    exit 1
  fi
  sleep 0.1
done
if [ ! -f "$tmp/port" ]; then
  echo "run.sh: the web stand-in did not listen in time" >&2
  exit 1
fi

WEBSTUB_URL="http://127.0.0.1:$(cat "$tmp/port")"
WEBSTUB_CA="$tmp/ca.pem"
export WEBSTUB_URL WEBSTUB_CA
export http_proxy="$WEBSTUB_URL" HTTP_PROXY="$WEBSTUB_URL" https_proxy="$WEBSTUB_URL" HTTPS_PROXY="$WEBSTUB_URL"
export no_proxy="localhost,127.0.0.1,::1" NO_PROXY="localhost,127.0.0.1,::1"
export SSL_CERT_FILE="$WEBSTUB_CA" CURL_CA_BUNDLE="$WEBSTUB_CA"
unset ALL_PROXY all_proxy

"$@"
status=$?
exit $status
