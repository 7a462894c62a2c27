#!/bin/sh
# Starts the LocalAuthentication helper under Mono: LocalAuthentication <port> <parent pid>
exec mono "$(dirname "$0")/LocalAuthentication.exe" "$@"
