#!/usr/bin/env bash
# Runs the example (after `dotnet build`) with the stand-ins it needs, on the ports of example/App.config.
set -eu
cd "$(dirname "$0")/.."
setting() { sed -n "s/.*$1[^0-9]*\([0-9][0-9]*\).*/\1/p" example/App.config | head -n 1; }
export MONO_IOMAP=all
mono stubs/Pue7Terminal/bin/Debug/net48/Pue7Terminal.exe "$(setting TerminalPort)" & terminal=$!
mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe "$(setting 127.0.0.1,)" & sql=$!
trap 'kill $terminal $sql' EXIT
sleep 2
xvfb-run -a mono example/bin/Debug/net48/Example.exe
