#!/usr/bin/env bash
# Builds both programs, the stand-ins and the tests, then runs the tests under Mono inside Xvfb.
# Prints "N passed, N failed" as its last line; exits non-zero when the build or a test fails.
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build tests/Tests.csproj -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
out=tests/bin/Debug/net48
gcc -shared -fPIC -o Dalnerel/bin/Debug/net48/libICubeSDK64.so stubs/icube/icube.c && cp Dalnerel/bin/Debug/net48/libICubeSDK64.so $out/ || { echo "0 passed, 1 failed"; exit 1; }
export PATH="$PWD/stubs/explorer:$PATH"
# the printer: CUPS with the cups-pdf queue as the default printer (Mono's printing and print preview need one)
if command -v lpadmin >/dev/null; then
  pgrep -x cupsd >/dev/null || { /usr/sbin/cupsd; sleep 1; }
  lpstat -p PDF >/dev/null 2>&1 || { lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E 2>/dev/null && lpadmin -d PDF; }
fi
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
HOME=$(mktemp -d) xvfb-run -a -s "-screen 0 1600x1200x24" mono "$runner" "$out/Dalnerel.Tests.dll" -noshadow -parallel none 2>&1 | tee /tmp/xunit.$$.log
rc=${PIPESTATUS[0]}
sum=$(grep -E "Total: [0-9]+" /tmp/xunit.$$.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$sum"); errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$sum")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$sum"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$sum")
rm -f /tmp/xunit.$$.log
if [ -z "$sum" ]; then echo "0 passed, 1 failed"; exit 1; fi
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
