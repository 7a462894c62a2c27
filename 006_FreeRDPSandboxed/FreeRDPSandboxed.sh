#!/bin/sh
# FreeRDPSandboxed.app/Contents/MacOS/FreeRDPSandboxed: runs the sandbox helper under Mono with the arguments its
# parent gave (<port> <id> <parent pid>). FreeRDPSandboxed.exe lies beside FreeRDPSandboxed.app, or, for the
# app bundle's Contents/Frameworks/FreeRDPSandboxed.app, in the bundle's folder.
dir=$(cd "$(dirname "$0")/../../.." && pwd)
[ -f "$dir/FreeRDPSandboxed.exe" ] || dir=$(cd "$dir/../.." && pwd)
exec mono "$dir/FreeRDPSandboxed.exe" "$@"
