#!/usr/bin/env bash
# Builds the program, the SQL Server stand-in and the tests, starts the local servers (stubs/services.sh) and Xvfb when
# no display is set, and runs every test.
set -eu
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServer -nologo -v q
bash stubs/services.sh start
trap 'bash stubs/services.sh stop' EXIT
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -screen 0 1280x1024x24 > /dev/null 2>&1 &
  xvfb=$!
  trap 'bash stubs/services.sh stop; kill $xvfb' EXIT
  export DISPLAY=:97
fi
out=$(mktemp)
dotnet test tests/CommunicationServer.Tests -nologo | tee "$out"
status=${PIPESTATUS[0]}
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+), Skipped: +([0-9]+).*/\2 passed, \1 failed, \3 skipped/p' "$out"
rm -f "$out"
exit $status
