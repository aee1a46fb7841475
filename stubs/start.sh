#!/usr/bin/env bash
# Starts RecvMonitor under Mono with the receiver's stand-in on COM3 in the program's folder,
# sending stubs/frames.txt; the stand-in ends when the window closes.
# Usage: stubs/start.sh [dr|mini]   dr: DR Series (the default), mini: DR-200mini (V-Format)
set -eu
cd "$(dirname "$0")/.."
stubs=$PWD/stubs
bash stubs/build.sh
[ -f RecvMonitor/bin/Debug/net48/RecvMonitor.exe ] || dotnet build RecvMonitor/RecvMonitor.csproj
cd RecvMonitor/bin/Debug/net48
setsid bash "$stubs/receiver.sh" COM3 "${1:-dr}" "$stubs/frames.txt" &
receiver=$!
trap 'kill -TERM -- -$receiver; rm -f COM3' EXIT
MONO_IOMAP=all LD_PRELOAD="$stubs/bin/libptyioctl.so" LD_LIBRARY_PATH="$stubs/bin" mono RecvMonitor.exe
