#!/usr/bin/env bash
# Builds the kiosk program, the updater and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The test project references the kiosk program and the updater, so this builds all of them.
dotnet build tests/Tests.csproj -c Release -nologo -v q
# The runner runs from the test output folder with no AppDomain of its own, as the kiosk exe runs: the base dir
# then ends with a separator and the exe config (the tests' config) sits beside the exe.
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472"
out=tests/bin/Release/net48
cp "$runner"/xunit.console.exe "$runner"/xunit.runner.*.dll "$out"/
cp "$out"/Tests.dll.config "$out"/xunit.console.exe.config 2>/dev/null || cp "$runner"/xunit.console.exe.config "$out"/
set +e
mono "$out"/xunit.console.exe "$out"/Tests.dll -noappdomain -parallel none -xml tests/bin/results.xml | tee tests/bin/results.txt
rc=${PIPESTATUS[0]}
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', '0'))} failed")
PY
exit $rc
