#!/bin/bash
# Builds everything and runs the tests. Needs root, iproute2 and mariadb-server (see .ci/run): the
# tests run inside the network namespace "fohb" (stubs/fohb-net.sh), with MariaDB started there
# (stubs/mariadb.sh). Restore and build happen outside, since the namespace has no registry access.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build tests/IXRAREX.Tests -nologo -v q || exit 1
bash stubs/fohb-net.sh || exit 1
bash stubs/mariadb.sh || exit 1
ip netns exec fohb dotnet test tests/IXRAREX.Tests --no-build -nologo 2>&1 | tee /tmp/ixrarex-test.log
status=${PIPESTATUS[0]}
summary=$(grep -E "(Passed|Failed)!" /tmp/ixrarex-test.log | tail -1)
passed=$(sed -nE 's/.*Passed: *([0-9]+).*/\1/p' <<< "$summary")
failed=$(sed -nE 's/.*Failed: *([0-9]+),.*/\1/p' <<< "$summary")
echo "tests: ${passed:-0} passed, ${failed:-0} failed"
exit $status
