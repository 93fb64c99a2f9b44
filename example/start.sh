#!/usr/bin/env bash
# Starts the game: builds it, starts the game-server stand-in on a free local port, points
# http_proxy at it (so the game's fixed server names reach it) and runs the host on this terminal.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Game.sln -v q -nologo >&2
log=$(mktemp)
dotnet stubs/server/bin/Debug/net10.0/Server.dll >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q '^port ' "$log"; do sleep 0.2; done
export http_proxy="http://localhost:$(grep -m1 '^port ' "$log" | cut -d' ' -f2)"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$HOME/.tile-game}"
dotnet example/bin/Debug/net10.0/Host.dll
