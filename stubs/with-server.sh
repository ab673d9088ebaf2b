#!/usr/bin/env bash
# Runs COMMAND with the stand-in API (stubs/ApiServer) up: builds and starts it, waits until its
# proxy listens, has Mono trust its certificate, points https_proxy at the proxy, runs COMMAND,
# stops the stand-in and exits with COMMAND's status. Extra settings for the stand-in go in the
# environment, for example AccessTtlSeconds=60.
# Usage: bash stubs/with-server.sh COMMAND [ARGS...]
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)
tmp=$(mktemp -d)
pid=
trap '[ -z "$pid" ] || kill "$pid" 2>/dev/null; rm -rf "$tmp"' EXIT

dotnet build "$aqui/ApiServer" -v q -nologo -clp:ErrorsOnly
# The certificate is made once per user, outside the checkout, so every clone uses the one that
# Mono already trusts.
cert="${XDG_DATA_HOME:-$HOME/.local/share}/firmwareFlasher-stubs/cert"
dotnet "$aqui/ApiServer/bin/Debug/net10.0/ApiServer.dll" \
  --CertDir "$cert" --PortFile "$tmp/porta" > "$tmp/api.log" 2>&1 &
pid=$!
for _ in $(seq 600); do
  [ -s "$tmp/porta" ] && break
  if ! kill -0 "$pid" 2>/dev/null; then
    cat "$tmp/api.log" >&2
    exit 1
  fi
  sleep 0.1
done
[ -s "$tmp/porta" ] || { echo "the stand-in API did not start" >&2; cat "$tmp/api.log" >&2; exit 1; }

cert-sync --quiet --user "$cert/api.crt"
export https_proxy="http://127.0.0.1:$(cat "$tmp/porta")"

status=0
"$@" || status=$?
exit "$status"
