#!/usr/bin/env bash
# Starts the game's API server stand-in on 127.0.0.1 and the game pointed at it. Arguments go to the
# server (--port, --min-ver, --ad-app, --ad-main-banner).
set -eu
cd "$(dirname "$0")/.."
build=$(dotnet build XO.slnx --nologo -v q 2>&1) || { echo "$build" >&2; exit 1; }
port=5080
args=("$@")
for ((i = 0; i + 1 < ${#args[@]}; i++)); do
  [ "${args[i]}" = "--port" ] && port=${args[i + 1]}
done
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$@" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.1; done
GAME_API_URL="http://127.0.0.1:$port/" dotnet example/bin/Debug/net10.0/Example.dll
