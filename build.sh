#!/usr/bin/env bash
# Builds everything, puts the stand-ins where the programs look for them, and runs every test under Mono.
# Extra arguments go to the xunit console runner (e.g. -method '*Updater*').
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Alnotor.sln -nologo -v q -clp:ErrorsOnly
# regasm stand-in: 005 runs regasm.exe from the runtime's directory.
cp stubs/regasm/bin/Debug/regasm.exe /usr/lib/mono/4.5/regasm.exe
# 001 names the machine certificate stores "MY"/StoreName.My and "ROOT"/StoreName.Root; Windows store names
# are case-insensitive, Mono keeps each name in its own folder and calls Root "Trust": one folder per store.
S=/usr/share/.mono/certs; mkdir -p $S/MY $S/Trust
for pair in My:MY ROOT:Trust; do n=${pair%%:*}; t=${pair##*:}
  [ -L $S/$n ] || { cp -n $S/$n/* $S/$t/ 2>/dev/null || true; rm -rf "${S:?}/$n"; ln -s $t $S/$n; }
done
# coredll stand-in (Windows CE API of the handheld adapters): a native library on the library path.
mkdir -p stubs/coredll/bin
gcc -shared -fPIC -O2 -o stubs/coredll/bin/libcoredll.so stubs/coredll/coredll.c
export LD_LIBRARY_PATH=$PWD/stubs/coredll/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
# kernel32 module loader stand-in (018's FileLoader) and the third-party driver 018 proxies: native libraries
mkdir -p stubs/kernel32/bin stubs/PDX45Driver/bin
gcc -shared -fPIC -O2 -o stubs/kernel32/bin/libkernel32.so stubs/kernel32/kernel32.c -ldl
gcc -shared -fPIC -O2 -o stubs/PDX45Driver/bin/libpdx45.so stubs/PDX45Driver/pdx45.c
export LD_LIBRARY_PATH=$PWD/stubs/kernel32/bin:$LD_LIBRARY_PATH
# CUPS stand-in (the printers Mono's System.Drawing.Printing reaches through libcups): libcups.so.2 first on the path
mkdir -p stubs/cups/bin
gcc -shared -fPIC -O2 -o stubs/cups/bin/libcups.so.2 stubs/cups/cups.c -ldl
export LD_LIBRARY_PATH=$PWD/stubs/cups/bin:$LD_LIBRARY_PATH
RUNNER=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472)/xunit.console.exe
RESULTS=$(mktemp)
set +e
xvfb-run -a mono "$RUNNER" tests/Alnotor.Tests/bin/Debug/Alnotor.Tests.dll -parallel none -noshadow -xml "$RESULTS" "$@"
CODE=$?
set -e
python3 - "$RESULTS" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    print("%s passed, %s failed, %s skipped" % (a.get("passed"), int(a.get("failed")) + int(a.get("errors")), a.get("skipped")))
except Exception as e:
    print("no test results:", e)
PY
exit $CODE
