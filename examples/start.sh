#!/usr/bin/env bash
# Starts the stand-in server on http://127.0.0.1:5080 (what Assets/config.json of the Android head points at), unless
# one already listens there, then the app on the Android stand-in (examples/Launcher), and stops the server it started
# when the launcher ends.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Server/PriteTec.Server.csproj -nologo -v q
dotnet build examples/Launcher/Launcher.csproj -nologo -v q
if ! (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; then
    dotnet stubs/Server/bin/Debug/net10.0/PriteTec.Server.dll --urls http://127.0.0.1:5080 &
    server=$!
    trap 'kill $server' EXIT
    until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done
fi
dotnet examples/Launcher/bin/Debug/net10.0/Launcher.dll
