#!/usr/bin/env bash
# Builds the solution and stubs/ptyshim.so, runs every test under Xvfb with xunit's console runner
# under Mono (ptyshim preloaded).
# Prints "N passed, N failed, N skipped" on a line of its own and exits with the runner's code.
# Xvfb runs with -noreset: its reset after a client has come and gone dropped, now and then, the
# connection that Mono's window toolkit was making (seen in about 1 run in 12).
set -u
cd "$(dirname "$0")/.."
dotnet build Suite.slnx -p:UseSharedCompilation=false -v q -nologo || exit 1
gcc -shared -fPIC -O2 -o stubs/ptyshim.so stubs/ptyshim.c -ldl || exit 1
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
rm -f Tests/results.xml
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" env LD_PRELOAD="$PWD/stubs/ptyshim.so" mono "$runner" Tests/bin/Debug/net48/Tests.dll -noshadow -xml Tests/results.xml "$@"
code=$?
python3 - <<'PY' || code=${code/#0/1}
import xml.etree.ElementTree as ET
a = [e.attrib for e in ET.parse("Tests/results.xml").getroot().iter("assembly")]
print("%d passed, %d failed, %d skipped" % tuple(sum(int(x[k]) for x in a) for k in ("passed", "failed", "skipped")))
PY
exit $code
