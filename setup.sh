#!/usr/bin/env bash
# Installs, only when missing, the Debian packages that the build, the programs and the tests need.
# Safe to run again. The .NET SDK (dotnet) is expected on the machine; NuGet packages are restored
# by the build.
set -euo pipefail
PACKAGES="mono-complete xvfb ffmpeg chromium chromium-driver"
missing=""
for p in $PACKAGES; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  SUDO=""
  [ "$(id -u)" = 0 ] || SUDO=sudo
  $SUDO apt-get update -q
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q $missing
fi
