#!/bin/bash
# Builds IsRunning, starts a copy of sleep under another name and checks the exit codes.
cd "$(dirname "$0")/.." || exit 1
dotnet build src/Warcraft3/App/IsRunning -nologo -v q || exit 1
program=src/Warcraft3/App/IsRunning/bin/Debug/net10.0/IsRunning

folder=$(mktemp -d)
cp "$(command -v sleep)" "$folder/War3.exe"
"$folder/War3.exe" 60 &
trap 'kill $!; rm -rf "$folder"' EXIT
sleep 1

passed=0 failed=0
check() {
    expected=$1; shift
    "$program" "$@"
    actual=$?
    if [ "$actual" = "$expected" ]; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAILED: IsRunning $* exited with $actual, expected $expected"
    fi
}

check 0
check 1 wAR3.EXE
check 1 "$folder/War3.exe"
check 0 "$folder/other/War3.exe"
check 0 War3.exe NotRunning.exe

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
