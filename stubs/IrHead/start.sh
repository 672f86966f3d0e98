#!/bin/bash
# Stand-in for the GE7 IR optical head with one allocator in front of it (see Program.cs).
# Usage: stubs/IrHead/start.sh <state-file>   -> the program opens the IR port /dev/ttyUSB8 (IRHEAD_LINK overrides).
set -e
STAN="$(realpath "${1:-$(dirname "$0")/allocator.txt}")"
cd "$(dirname "$0")"
LINK="${IRHEAD_LINK:-/dev/ttyUSB8}"
FAR="/tmp/irhead_far.$$"
[ -f bin/Debug/net48/IrHead.exe ] || dotnet build -v q -nologo >/dev/null
socat pty,raw,echo=0,link="$LINK" pty,raw,echo=0,link="$FAR" &
SOCAT=$!
trap 'kill $SOCAT' EXIT
while [ ! -e "$FAR" ] || [ ! -e "$LINK" ]; do sleep 0.1; done
mono bin/Debug/net48/IrHead.exe "$FAR" "$STAN"
