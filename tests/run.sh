#!/usr/bin/env bash
# Сборка решения и запуск тестов под Mono; последняя строка: "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export LANG=ru_RU.UTF-8
unset LC_ALL
dotnet build CnvSolsavan.sln -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
xvfb=""
command -v xvfb-run >/dev/null && xvfb="xvfb-run -a"
$xvfb mono "$runner" CnvSolsavan.Tests.dll "$@" 2>&1 | tee /tmp/xunit-$$.log
rc=${PIPESTATUS[0]}
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/xunit-$$.log | tail -1)
rm -f /tmp/xunit-$$.log
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
if [ -z "$summary" ]; then
  echo "0 passed, 1 failed"
  exit 1
fi
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
