#!/usr/bin/env bash
# Builds what is missing, starts the stub on 127.0.0.1 and runs the program against it with a
# temporary config folder (ZALRADOR_HOME) whose config.txt sets Servers.Address=127.0.0.1 and
# enables the web interface on 127.0.0.1:8090 (password zalrador).
set -u
cd "$(dirname "$0")"
top=$(pwd)
exe=src/bin/Debug/net48/ZalraDor.exe
stubexe=stubs/ZalraDorStub/bin/Debug/net48/ZalraDorStub.exe
if [ ! -f "$exe" ] || [ -n "$(find src -newer "$exe" -type f ! -path 'src/bin/*' ! -path 'src/obj/*' | head -1)" ]; then
	dotnet build src/NntpApp.csproj -nologo -v q || { echo "build of src failed"; exit 1; }
fi
if [ ! -f "$stubexe" ] || [ -n "$(find stubs -newer "$stubexe" -type f ! -path '*/bin/*' ! -path '*/obj/*' | head -1)" ]; then
	dotnet build stubs/ZalraDorStub/ZalraDorStub.csproj -nologo -v q || { echo "build of the stub failed"; exit 1; }
fi
export ZALRADOR_HOME=$(mktemp -d)
printf 'Servers.Address=127.0.0.1\nWebserver.Enabled=true\nWebserver.Port=8090\nWebserver.Password=zalrador\n' > "$ZALRADOR_HOME/config.txt"
mono "$stubexe" "$top/stubs/data" > "$ZALRADOR_HOME/stub.log" 2>&1 &
stub=$!
trap 'kill $stub 2>/dev/null; rm -rf "$ZALRADOR_HOME"' EXIT
for i in $(seq 1 100); do grep -q ready "$ZALRADOR_HOME/stub.log" && break; sleep 0.2; done
grep -q ready "$ZALRADOR_HOME/stub.log" || { echo "stub did not start:"; cat "$ZALRADOR_HOME/stub.log"; exit 1; }
mono "$exe"
