#!/bin/sh
# FreeRDPSandboxed.app/Contents/MacOS/FreeRDPSandboxed: runs the sandbox helper under Mono with the
# arguments its parent gave (<port> <id> <parent pid>). FreeRDPSandboxed.exe lies beside FreeRDPSandboxed.app.
dir=$(cd "$(dirname "$0")/../../.." && pwd)
exec mono "$dir/FreeRDPSandboxed.exe" "$@"
