#!/usr/bin/env python3
"""Names, in each "duplicate" line of Alnotor/Excluded/*.props, the built file that holds the class it duplicates."""
import glob, os, re, sys
root = sys.argv[1] if len(sys.argv) > 1 else "."
os.chdir(root)
DECL = re.compile(r"\b(?:class|struct|enum|interface|delegate\s+\S+)\s+([A-Za-z_]\w*)")
NS = re.compile(r"^\s*namespace\s+([\w.]+)", re.M)
def names(path):
    s = open(path, encoding="utf-8-sig", errors="replace").read()
    s = re.sub(r"/\*.*?\*/", "", s, flags=re.S)
    s = re.sub(r"//.*", "", s)
    out = set()
    spans = [(m.start(), m.group(1)) for m in NS.finditer(s)] or [(0, "")]
    for m in DECL.finditer(s):
        ns = [n for p, n in spans if p <= m.start()]
        out.add((ns[-1] if ns else "") + "." + m.group(1))
    return out
left = {}
for f in glob.glob("Alnotor/Excluded/*.props"):
    for m in re.finditer(r'Include="\.\./([^"]+)"', open(f).read()):
        left[m.group(1)] = f
built = [p for p in glob.glob("0*/**/*.cs", recursive=True) if p not in left]
index = {}
for p in built:
    for n in names(p):
        index.setdefault(n, p)
later = {}  # twins that are left out themselves: the copy to build once it compiles
for p in sorted(left):
    if p.endswith(".cs") and os.path.exists(p) and "duplicate" not in open(left[p]).read().split(p)[1].split("\n")[0]:
        for n in names(p):
            later.setdefault(n, p)
for f in glob.glob("Alnotor/Excluded/*.props"):
    s = open(f).read()
    def fix(m):
        path = m.group(1)
        hits = sorted({index[n] for n in names(path) if n in index}) if os.path.exists(path) else []
        if not hits and os.path.exists(path):
            hits = sorted({later[n] for n in names(path) if n in later and later[n] != path})
        if not hits:
            return m.group(0)
        return '<LeftOut Include="../%s" /> <!-- duplicate of %s -->' % (path, ", ".join(hits))
    s2 = re.sub(r'<LeftOut Include="\.\./([^"]+)" /> <!-- duplicate[^>]*-->', fix, s)
    if s2 != s:
        open(f, "w").write(s2)
