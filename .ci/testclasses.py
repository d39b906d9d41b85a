#!/usr/bin/env python3
"""Prints the full name of every test class under tests/ (the class whose body holds [Fact] or [Theory] methods)."""
import os, re, sys

def code_only(text):
    # blanks out comments, strings and chars, so that braces inside them are not counted
    out, i, n = list(text), 0, len(text)
    while i < n:
        c = text[i]
        if text.startswith("//", i):
            j = text.find("\n", i); j = n if j < 0 else j
        elif text.startswith("/*", i):
            j = text.find("*/", i + 2); j = n if j < 0 else j + 2
        elif c == '"' or (c in "@$" and i + 1 < n and text[i + 1] == '"'):
            verbatim = text[i] == "@" or text.startswith('$@', i) or text.startswith('@$', i)
            j = text.index('"', i) + 1
            while j < n and text[j] != '"' or (verbatim and text.startswith('""', j)):
                j += 2 if (verbatim and text.startswith('""', j)) or (not verbatim and text[j] == "\\") else 1
            j += 1
        elif c == "'":
            j = i + 1
            while j < n and text[j] != "'":
                j += 2 if text[j] == "\\" else 1
            j += 1
        else:
            i += 1
            continue
        for k in range(i, min(j, n)):
            if out[k] != "\n":
                out[k] = " "
        i = j
    return "".join(out)

root = sys.argv[1] if len(sys.argv) > 1 else "tests"
removed = set(os.path.normpath(os.path.join(root, m)) for m in
              re.findall(r'<Compile Remove="([^"]+)"', open(os.path.join(root, "Tests.csproj")).read()))
found = set()
for d, _, files in os.walk(root):
    if "/bin" in d or "/obj" in d:
        continue
    for f in files:
        if not f.endswith(".cs") or os.path.normpath(os.path.join(d, f)) in removed:
            continue
        text = code_only(open(os.path.join(d, f), encoding="utf-8-sig", errors="replace").read())
        ns = re.search(r"^\s*namespace\s+([\w.]+)", text, re.M)
        ns = ns.group(1) + "." if ns else ""
        spans = []
        for m in re.finditer(r"\bclass\s+(\w+)[^{;]*\{", text):
            depth, j = 0, m.end() - 1
            while j < len(text):
                depth += {"{": 1, "}": -1}.get(text[j], 0)
                if depth == 0:
                    break
                j += 1
            spans.append((m.start(), j, m.group(1)))
        for m in re.finditer(r"\[(Fact|Theory)\b", text):
            owners = [s for s in spans if s[0] < m.start() < s[1]]
            if owners:
                found.add(ns + max(owners)[2])
print("\n".join(sorted(found)))
