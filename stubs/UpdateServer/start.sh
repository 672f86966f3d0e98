#!/bin/bash
# Stand-in for the maker's update server (it can't be had here): a local HTTP server (Python's http.server) serving
# GE7Tool_version.txt, release.txt and GE7Tool.msi from the folder given (default: www/ beside this script).
# It adds a hosts entry so that the host names CheckForInternetConnection() opens reach this machine.
set -euo pipefail
folder="${1:-$(dirname "$0")/www}"
grep -q " vendor-pl.example" /etc/hosts || echo "127.0.0.1 vendor-pl.example vendor.example" >> /etc/hosts
exec python3 -m http.server 80 --bind 127.0.0.1 --directory "$folder"
