#!/usr/bin/env bash
# The start: builds, starts the backend stand-in, then the program pointed at it; the touch console reads standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Program.slnx -nologo -v q -clp:ErrorsOnly >&2
cert-sync --quiet --user stubs/Server/certs/ca.crt >/dev/null
mono stubs/Server/bin/Debug/Server.exe --data "${SERVER_DATA:-ServerData}" > server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q "server ready" server.log; do sleep 0.2; done
LOGIN_SERVER=localhost WWW_REDIRECT=http://127.0.0.1:8080 mono example/bin/Debug/Example.exe
