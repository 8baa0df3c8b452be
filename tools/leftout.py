#!/usr/bin/env python3
"""Build the library, leave out every file with an error, repeat until it builds. Writes Alnotor/Excluded/NNN.props.
Use: python3 tools/leftout.py [repo-root] [--parts 017,006]   (retries those parts' left-out files first)"""
import os, re, subprocess, sys, collections
root = sys.argv[1] if len(sys.argv) > 1 else "/work/main"
exdir = os.path.join(root, "Alnotor", "Excluded")
os.makedirs(exdir, exist_ok=True)
ERR = re.compile(r"^(/[^\(:]+?)(?:\(\d+,\d+\))?: error (\w+): (.*?) \[")

def read_existing():
    ex = {}
    for f in os.listdir(exdir):
        for m in re.finditer(r'<LeftOut Include="\.\./([^"]+)"\s*/>\s*<!-- (.*?) -->', open(os.path.join(exdir, f)).read()):
            ex[m.group(1)] = m.group(2)
    return ex

def write(ex):
    parts = collections.defaultdict(list)
    for p, why in sorted(ex.items()):
        parts[p[:3]].append((p, why))
    for f in os.listdir(exdir):
        os.remove(os.path.join(exdir, f))
    for part, items in parts.items():
        with open(os.path.join(exdir, part + ".props"), "w") as fh:
            fh.write("<Project>\n  <!-- Files of %s left out of the library, each with its reason. -->\n  <ItemGroup>\n" % part)
            for p, why in items:
                fh.write('    <LeftOut Include="../%s" /> <!-- %s -->\n' % (p, why))
            fh.write("  </ItemGroup>\n</Project>\n")

ex = read_existing()
# --parts 017,006: try those parts' "does not compile yet" files again first
if len(sys.argv) > 3 and sys.argv[2] == "--parts":
    parts = sys.argv[3].split(",")
    ex = {p: w for p, w in ex.items() if not (p[:3] in parts and w == "does not compile yet")}
    write(ex)
for it in range(60):
    r = subprocess.run(["dotnet", "build", "--no-restore", "-nologo", "-clp:NoSummary", os.path.join(root, "Alnotor")], capture_output=True, text=True)
    bad = {}
    for line in r.stdout.splitlines():
        m = ERR.match(line.strip())
        if not m: continue
        path = os.path.relpath(m.group(1), root)
        if not path[:3].isdigit(): 
            print("ERR outside:", line); continue
        code = m.group(2)
        why = "duplicate of a class built elsewhere" if code in ("CS0101", "CS0111") else "does not compile yet"
        if bad.get(path) != "duplicate of a class built elsewhere":
            bad[path] = why
    if r.returncode == 0 and not bad:
        print("clean after", it); break
    if not bad:
        print(r.stdout[-3000:]); sys.exit(1)
    for p, why in list(bad.items()):
        for q in (p[:-3] if p.endswith(".xaml.cs") else p + ".cs" if p.endswith(".xaml") else None,):
            if q and os.path.exists(os.path.join(root, q)): bad.setdefault(q, why)
    ex.update(bad)
    write(ex)
    print("iteration", it, "excluded now", len(ex), "new", len(bad), flush=True)
