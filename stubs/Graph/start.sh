#!/usr/bin/env bash
# Starts the Graph stand-in on https://127.0.0.1:PORT (sign-in authority and Graph at the same address) with a
# self-signed certificate for 127.0.0.1 that this machine trusts (installed with update-ca-certificates, so run as
# root). Point a program at it with GRAPH_AUTHORITY_HOST=https://127.0.0.1:PORT/ GRAPH_ENDPOINT=https://127.0.0.1:PORT/
# usage: start.sh [rooms file] [port]; app from GRAPH_TENANT / GRAPH_CLIENT_ID / GRAPH_CLIENT_SECRET
# (default standin-tenant / standin-app / standin-secret).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
rooms=${1:-$here/rooms.txt}
port=${2:-8444}
state=${GRAPH_STANDIN_DIR:-/var/tmp/graph-standin}
mkdir -p "$state"
if [ ! -f "$state/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1" -addext "extendedKeyUsage=serverAuth" \
    -keyout "$state/key.pem" -out "$state/cert.pem" 2>/dev/null
fi
cp "$state/cert.pem" /usr/local/share/ca-certificates/graph-standin.crt
update-ca-certificates >/dev/null
exec dotnet run --project "$here/GraphStandIn.csproj" -- --port "$port" \
  --cert "$state/cert.pem" --key "$state/key.pem" --rooms "$rooms" \
  --tenant "${GRAPH_TENANT:-standin-tenant}" --client-id "${GRAPH_CLIENT_ID:-standin-app}" \
  --client-secret "${GRAPH_CLIENT_SECRET:-standin-secret}"
