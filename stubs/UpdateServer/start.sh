#!/bin/bash
# Stand-in for the maker's update server (it can't be had here): a local HTTP server (Python's http.server) serving
# GE7Tool_version.txt, release.txt and GE7Tool.msi from the folder given (default: www/ beside this script).
# A second argument serves that version instead of the folder's GE7Tool_version.txt (e.g. 1.0.0.0 = no update).
# It adds a hosts entry so that the host names CheckForInternetConnection() opens reach this machine.
set -euo pipefail
folder="${1:-$(dirname "$0")/www}"
if [ -n "${2:-}" ]; then
	kopia="$(mktemp -d)"
	cp "$folder"/* "$kopia"/
	echo "$2" > "$kopia/GE7Tool_version.txt"
	folder="$kopia"
fi
grep -q " vendor-pl.example" /etc/hosts || echo "127.0.0.1 vendor-pl.example vendor.example" >> /etc/hosts
exec python3 -m http.server 80 --bind 127.0.0.1 --directory "$folder"
