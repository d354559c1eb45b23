#!/usr/bin/env bash
# The one test command: installs what is missing, builds the solution, starts the SQL Server
# stand-in and Xvfb, runs every test under mono, stops them, and ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
ROOT="$PWD"
./setup.sh || { echo "setup failed"; exit 1; }
if ! dotnet build WebAuto.sln -nologo -v q; then
  echo "build failed"
  echo "0 passed, 1 failed"
  exit 1
fi

export MONO_IOMAP=all
WORK="$(mktemp -d /tmp/webauto-tests.XXXXXX)"
chmod 755 "$WORK"
export WEBAUTO_URL_HISTORY="$WORK/UrlHistory.txt"
PIDS=""
cleanup() { for p in $PIDS; do kill "$p" 2>/dev/null; done; wait 2>/dev/null; rm -rf "$WORK"; }
trap cleanup EXIT

# Xvfb for the windows, the screen recording and Chromium.
export DISPLAY=:97
Xvfb :97 -screen 0 1280x1024x24 -nolisten tcp >"$WORK/xvfb.log" 2>&1 &
PIDS="$PIDS $!"

# The SQL Server stand-in on 127.0.0.1:1433 with the run-history schema.
SQLSERVER="$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"
if [ -f "$SQLSERVER" ]; then
  INIT=""
  [ -f "$ROOT/WebAuto.DataModel/IntTester.sql" ] && INIT="--init $ROOT/WebAuto.DataModel/IntTester.sql"
  dotnet "$SQLSERVER" --port 1433 --data "$WORK/sqldata" $INIT >"$WORK/sqlserver.log" 2>&1 &
  PIDS="$PIDS $!"
  for i in $(seq 1 50); do (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
fi
sleep 1

RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$RUNNER" "$ROOT/tests/bin/Debug/net48/Tests.dll" -parallel none -noshadow -xml "$WORK/results.xml" "$@"
rc=$?
total=$(grep -o '<assembly [^>]*' "$WORK/results.xml" 2>/dev/null | grep -o ' total="[0-9]*"' | grep -o '[0-9]*')
failed=$(grep -o '<assembly [^>]*' "$WORK/results.xml" 2>/dev/null | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
passed=$(grep -o '<assembly [^>]*' "$WORK/results.xml" 2>/dev/null | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
errors=$(grep -o '<assembly [^>]*' "$WORK/results.xml" 2>/dev/null | grep -o ' errors="[0-9]*"' | grep -o '[0-9]*')
passed=${passed:-0}; failed=${failed:-0}; errors=${errors:-0}
if [ "$rc" != 0 ] && [ "$failed" = 0 ]; then failed=1; fi
echo "$passed passed, $((failed + errors)) failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ] && [ "$errors" = 0 ]
