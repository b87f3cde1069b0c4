#!/usr/bin/env bash
# Starts the Resource Scheduler stand-in on https://127.0.0.1:PORT with a self-signed certificate for 127.0.0.1 that
# this machine trusts (installed with update-ca-certificates, so run as root).
# usage: start.sh [rooms file] [port]; account from RS_USER / RS_PASSWORD (default standin / standin).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
rooms=${1:-$here/rooms.txt}
port=${2:-8443}
state=${RS_STANDIN_DIR:-/var/tmp/rs-standin}
mkdir -p "$state"
if [ ! -f "$state/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1" -addext "extendedKeyUsage=serverAuth" \
    -keyout "$state/key.pem" -out "$state/cert.pem" 2>/dev/null
fi
cp "$state/cert.pem" /usr/local/share/ca-certificates/rs-standin.crt
update-ca-certificates >/dev/null
exec dotnet run --project "$here/ResourceSchedulerStandIn.csproj" -- --port "$port" \
  --cert "$state/cert.pem" --key "$state/key.pem" --rooms "$rooms" \
  --user "${RS_USER:-standin}" --password "${RS_PASSWORD:-standin}"
