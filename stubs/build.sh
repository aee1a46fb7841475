#!/usr/bin/env bash
# Builds the stand-ins' native libraries into stubs/bin: libptyioctl.so (LD_PRELOAD, modem
# lines on a pty) and libwinmm.so (Sound's PlaySound).
set -eu
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libptyioctl.so ptyioctl.c -ldl
gcc -shared -fPIC -O2 -o bin/libwinmm.so winmm.c
