#!/usr/bin/env bash
# Builds the stand-ins' native libraries, then builds everything and runs all tests under Xvfb.
set -eu
cd "$(dirname "$0")"
bash stubs/build.sh
export MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/stubs/bin"
xvfb-run -a env LD_PRELOAD="$PWD/stubs/bin/libptyioctl.so" dotnet test RecvMonitor.slnx "$@"
