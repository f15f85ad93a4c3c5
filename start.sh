#!/usr/bin/env bash
# Starts the program: the portal stand-in on 127.0.0.1:5080, then the device stand-in's launcher,
# which starts the Android head (SplashActivity, MainActivity) and with it the app on a text screen.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build WelsaNia.sln -nologo -v q >/dev/null
dotnet stubs/PortalServer/bin/Debug/net10.0/PortalServer.dll --urls http://127.0.0.1:5080 >"${TMPDIR:-/tmp}/portal-stand-in.log" 2>&1 &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
until curl -sf http://127.0.0.1:5080/api/Identity/ping >/dev/null; do
  kill -0 $portal 2>/dev/null || { cat "${TMPDIR:-/tmp}/portal-stand-in.log"; exit 1; }
  sleep 0.5
done
dotnet stubs/Launcher/bin/Debug/net10.0/Launcher.dll
