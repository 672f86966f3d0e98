#!/bin/bash
# Stand-in for the USB radio transceiver with GE7 allocators around it (see Program.cs).
# Usage: stubs/RadioTransceiver/start.sh <input-file> [.keys file] [pause ms]
#   -> the program opens the radio port /dev/ttyUSB9 (RADIO_LINK overrides) and receives the input's frames.
set -e
WEJSCIE="$(realpath "${1:-$(dirname "$0")/przyklad.txt}")"
KLUCZE="$(realpath "${2:-$(dirname "$0")/przyklad.keys}")"
cd "$(dirname "$0")"
LINK="${RADIO_LINK:-/dev/ttyUSB9}"
FAR="/tmp/radio_far.$$"
[ -f bin/Debug/net48/RadioTransceiver.exe ] || dotnet build -v q -nologo >/dev/null
socat pty,raw,echo=0,link="$LINK" pty,raw,echo=0,link="$FAR" &
SOCAT=$!
trap 'kill $SOCAT' EXIT
while [ ! -e "$FAR" ] || [ ! -e "$LINK" ]; do sleep 0.1; done
mono bin/Debug/net48/RadioTransceiver.exe "$FAR" "$WEJSCIE" "$KLUCZE" ${3:-1100}
