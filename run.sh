#!/usr/bin/env bash
# Starts the app the way a phone would, here: builds the example host (examples/Host, which plays the Android host's
# part) and the stand-in server (stubs/StandInServer, the outside servers), starts the server on 127.0.0.1:4984 (the
# port appsettings.json names), then runs the host with this terminal's stdin as the phone's events. The server is
# stopped when the host ends. Also usable with a script: bash run.sh < script.txt
# Logs: $OBLADOR_RUN_DIR (default ${TMPDIR:-/tmp}/oblador-run): server.log, host.log (stand-ins' Trace and the app's logging).
set -euo pipefail
cd "$(dirname "$0")"

PORT=4984
RUN_DIR="${OBLADOR_RUN_DIR:-${TMPDIR:-/tmp}/oblador-run}"
mkdir -p "$RUN_DIR"
: > "$RUN_DIR/server.log"

echo "run.sh: building ..." >&2
for project in stubs/StandInServer/StandInServer.csproj examples/Host/Host.csproj; do
  if ! dotnet build "$project" -nologo -v q > "$RUN_DIR/build.log" 2>&1; then
    grep -E "error|Error" "$RUN_DIR/build.log" | sort -u | tail -n 40 >&2
    echo "run.sh: the build of $project failed (all of it in $RUN_DIR/build.log)" >&2
    exit 1
  fi
done

SERVER_PID=""
stop_server() {
  if [[ -n "$SERVER_PID" ]] && kill -0 "$SERVER_PID" 2>/dev/null; then
    kill "$SERVER_PID" 2>/dev/null || true
    wait "$SERVER_PID" 2>/dev/null || true
  fi
}
trap stop_server EXIT
trap 'exit 130' INT TERM

dotnet stubs/StandInServer/bin/Debug/net10.0/StandInServer.dll --port "$PORT" > "$RUN_DIR/server.log" 2>&1 < /dev/null &
SERVER_PID=$!
for _ in $(seq 1 300); do
  grep -q "StandInServer listening on" "$RUN_DIR/server.log" && break
  if ! kill -0 "$SERVER_PID" 2>/dev/null; then
    echo "run.sh: the stand-in server did not start (exit code 4 = port $PORT in use):" >&2
    tail -n 20 "$RUN_DIR/server.log" >&2
    exit 1
  fi
  sleep 0.2
done
grep -q "StandInServer listening on" "$RUN_DIR/server.log" || { echo "run.sh: no ready line from the server after 60 s" >&2; exit 1; }
echo "run.sh: $(grep -m1 'StandInServer listening on' "$RUN_DIR/server.log"); logs in $RUN_DIR" >&2

set +e
HOST_LOG="${HOST_LOG:-$RUN_DIR/host.log}" dotnet examples/Host/bin/Debug/net10.0/OblaDor.Maui.Host.dll
status=$?
set -e
exit "$status"
