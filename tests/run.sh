#!/usr/bin/env bash
# Builds the whole solution, then runs every test assembly under Mono with xunit's console runner.
# Last line: "N passed, N failed" summed over all assemblies; exits non-zero when a test fails.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Zalleren.sln -c Debug -v q -nologo 2>&1 | grep -E "error|Build succeeded|Time Elapsed" | sort -u
[ "${PIPESTATUS[0]}" -eq 0 ] || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
passed=0; failed=0; rc=0
mkdir -p TestResults
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  name=$(basename "$dll" .dll)
  echo "== $name"
  timeout 300 xvfb-run -a mono "$runner" "$dll" -noshadow -nologo -xml "TestResults/$name.xml" > "TestResults/$name.log" 2>&1
  r=$?
  tail -n 30 "TestResults/$name.log" | grep -vE "^\s*$" | grep -E "FAIL|Total|Error|Exception|\[" | head -40
  p=$(grep -o 'passed="[0-9]*"' "TestResults/$name.xml" 2>/dev/null | head -1 | grep -o '[0-9]*')
  f=$(grep -o 'failed="[0-9]*"' "TestResults/$name.xml" 2>/dev/null | head -1 | grep -o '[0-9]*')
  if [ -z "$p" ]; then echo "no results from $name (exit $r)"; cat "TestResults/$name.log" | tail -20; f=1; p=0; fi
  passed=$((passed + p)); failed=$((failed + f))
  # The XML holds the verdict; Mono may still crash while tearing WinForms down after the last test.
  [ "$r" -eq 0 ] || echo "$name: runner exit code $r after writing its results"
  [ "$f" -eq 0 ] || rc=1
done
echo "$passed passed, $failed failed"
exit $rc
