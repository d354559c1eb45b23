#!/usr/bin/env bash
# Starts WebAuto under Mono, from the current folder:
#   ./start.sh                the main window
#   ./start.sh <test>         the console run of a test file, a folder of tests or a comma list
# Builds the program if it is not built, starts the SQL Server stand-in on 127.0.0.1:1433 with the
# run-history database (kept in ${WEBAUTO_DATA:-~/.local/share/WebAuto}/sqldata) unless one is
# listening there, and Xvfb on :99 when there is no DISPLAY; stops what it started at the end.
set -uo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
EXE="$ROOT/WebAuto/bin/Debug/net48/WebAuto.exe"
SQLSERVER="$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"
DATA="${WEBAUTO_DATA:-$HOME/.local/share/WebAuto}"
PIDS=""
trap 'for p in $PIDS; do kill "$p" 2>/dev/null; done' EXIT

[ -f "$EXE" ] || dotnet build "$ROOT/WebAuto/WebAuto.csproj" -nologo -v q || exit 1
[ -f "$SQLSERVER" ] || dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q || exit 1

if ! (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
  mkdir -p "$DATA"
  dotnet "$SQLSERVER" --port 1433 --data "$DATA/sqldata" --init "$ROOT/WebAuto.DataModel/IntTester.sql" >"$DATA/sqlserver.log" 2>&1 &
  PIDS="$PIDS $!"
  for i in $(seq 1 50); do (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
fi

if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  if [ ! -e /tmp/.X99-lock ]; then
    Xvfb :99 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    PIDS="$PIDS $!"
    sleep 1
  fi
fi

# The program builds paths with backslashes; iexplore.exe and notepad.exe are the stand-ins in stubs/bin.
export MONO_IOMAP=all
export PATH="$ROOT/stubs/bin:$PATH"
mono "$EXE" "$@"
