#!/usr/bin/env bash
# Builds the program, the stub and the tests, starts the stub on 127.0.0.1 and runs the tests under Xvfb.
set -u
cd "$(dirname "$0")"
top=$(pwd)
for p in src/NntpApp.csproj stubs/ZalraDorStub/ZalraDorStub.csproj tests/NntpApp.Tests.csproj; do
	dotnet build "$p" -nologo -v q || { echo "build of $p failed"; exit 1; }
done
export ZALRADOR_HOME=$(mktemp -d)
echo "Servers.Address=127.0.0.1" > "$ZALRADOR_HOME/config.txt"
mono stubs/ZalraDorStub/bin/Debug/net48/ZalraDorStub.exe "$top/stubs/data" > "$ZALRADOR_HOME/stub.log" 2>&1 &
stub=$!
trap 'kill $stub 2>/dev/null; rm -rf "$ZALRADOR_HOME"' EXIT
for i in $(seq 1 100); do grep -q ready "$ZALRADOR_HOME/stub.log" && break; sleep 0.2; done
grep -q ready "$ZALRADOR_HOME/stub.log" || { echo "stub did not start:"; cat "$ZALRADOR_HOME/stub.log"; exit 1; }
runner=$(find "$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe)
xvfb-run -a mono "$runner" tests/bin/Debug/net48/NntpApp.Tests.dll -noshadow -verbose -xml "$ZALRADOR_HOME/results.xml"
rc=$?
passed=$(grep -o 'passed="[0-9]*"' "$ZALRADOR_HOME/results.xml" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$ZALRADOR_HOME/results.xml" | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" = 0 ] && [ "${failed:-1}" = 0 ] && [ "${passed:-0}" -gt 0 ]
