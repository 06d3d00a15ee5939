#!/usr/bin/env bash
# Builds the native stand-ins (one C file per DLL, stubs/native/<Name>.c -> <Name>.dll) as Windows x64 DLLs
# with mingw-w64 and copies them beside the programs that load them.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v x86_64-w64-mingw32-gcc >/dev/null; then
    apt-get update && apt-get install -y gcc-mingw-w64-x86-64
fi
mkdir -p out
for src in *.c; do
    x86_64-w64-mingw32-gcc -shared -O2 -Wall -o "out/${src%.c}.dll" "$src" -Wl,--kill-at -luser32 -lkernel32
done
for dir in ../../001_Meltazo/bin/Debug/net48 ../../002_PelriZo/bin/Debug/net48; do
    mkdir -p "$dir"
    cp out/*.dll "$dir/"
done
