#!/usr/bin/env bash
# Starts the store stand-in on localhost:8471 (see nginx.conf); "start.sh stop" stops it.
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/run"
nginx -p "$here/" -c nginx.conf -s stop 2>/dev/null && sleep 0.5
[ "$1" = stop ] || nginx -p "$here/" -c nginx.conf
