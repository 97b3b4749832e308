#!/usr/bin/env bash
# Builds everything, starts the back end's stand-in (stubs/BackEnd) on 127.0.0.1:5080, waits until
# it answers, runs the tests and stops the stand-in. Fails when the build or a test fails.
set -eu
cd "$(dirname "$0")"
dotnet build
log=$(mktemp)
dotnet stubs/BackEnd/bin/Debug/net10.0/BackEnd.dll --urls http://127.0.0.1:5080 >"$log" 2>&1 &
stub=$!
trap 'kill $stub; echo "== the stand-in printed:"; cat "$log"; rm -f "$log"' EXIT
for i in $(seq 60); do
    curl -s -o /dev/null http://127.0.0.1:5080/Services/Controller.ashx && break
    sleep 1
done
dotnet test --no-build tests/PriviZo.SDK.NetServices.Tests
