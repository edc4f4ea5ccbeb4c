#!/usr/bin/env bash
# Start command: brings up two warehouse API stand-ins (Live and Test, each with its own state,
# seeded from stubs/Server/data.json) on loopback ports, points the app at them, runs the app in the
# host stand-in and stops the servers when it ends.
#   WELTENOR_LIVE_PORT (default 5080), WELTENOR_TEST_PORT (default 5081)
set -euo pipefail
cd "$(dirname "$0")/.."
live_port=${WELTENOR_LIVE_PORT:-5080}
test_port=${WELTENOR_TEST_PORT:-5081}
dotnet build WelteNor.sln -v quiet -nologo >&2
# the servers write to the same output as the host: a line per print job, and warnings
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$live_port" &
live=$!
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$test_port" &
test=$!
trap 'kill $live $test 2>/dev/null' EXIT
for port in "$live_port" "$test_port"; do
  for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
done
export WELTENOR_LIVE_URL="http://127.0.0.1:$live_port"
export WELTENOR_TEST_URL="http://127.0.0.1:$test_port"
export WELTENOR_UPDATE_URL="http://127.0.0.1:$live_port/update/weltenor.apk"
dotnet stubs/Host/bin/Debug/net10.0/Host.dll
