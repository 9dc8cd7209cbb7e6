#!/usr/bin/env bash
# Installs what is missing (Debian), builds every part in the solution and runs the tests under Mono and Xvfb.
# Prints "N passed, N failed" last; exits non-zero when a test fails or none ran.
set -eu
cd "$(dirname "$0")/.."
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v xvfb-run >/dev/null || need="$need xvfb"
command -v xauth >/dev/null || need="$need xauth"
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/x86_64-linux-gnu/libgdiplus.so.0 ] || need="$need libgdiplus"
[ -e /usr/include/tcl8.6/tcl.h ] || need="$need tcl8.6-dev"
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
dotnet build CatalystEX.sln -c Release -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
rm -f tests/bin/Release/results.xml
set +e
xvfb-run -a mono "$runner" tests/bin/Release/Tests.dll -noshadow -parallel none -xml tests/bin/Release/results.xml
rc=$?
set -e
python3 - tests/bin/Release/results.xml "$rc" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().findall("assembly")
    passed = sum(int(x.get("passed", 0)) for x in a); failed = sum(int(x.get("failed", 0)) + int(x.get("errors", 0) or 0) for x in a)
except Exception:
    passed, failed = 0, 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 or sys.argv[2] != "0" else 0)
PY
