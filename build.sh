#!/usr/bin/env bash
# Builds everything into bin/: the solution with dotnet, then each native library (any
# native/*.c in a project's folder or in stubs/native) with gcc into bin/lib<name>.so.
set -e
cd "$(dirname "$0")"
dotnet build Dashboard.sln -nologo -v q -clp:ErrorsOnly
for c in */native/*.c; do
  [ -e "$c" ] || continue
  gcc -shared -fPIC -O2 -o "bin/lib$(basename "$c" .c).so" "$c" -lX11
done
