#!/usr/bin/env bash
# Installs what is missing (Debian packages), builds everything and runs the tests under mono on
# a private Xvfb display, with HOME, XDG_CONFIG_HOME and the registry in a temporary folder.
set -e
cd "$(dirname "$0")"
need=""
for p in mono-devel xvfb libgdiplus libx11-dev trayer evilwm; do dpkg -s $p >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
bash build.sh
cp "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/"* bin/
tmp=$(mktemp -d)
d=90; while [ -e /tmp/.X$d-lock ]; do d=$((d+1)); done
Xvfb :$d -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 & xpid=$!
sleep 1
set +e
DISPLAY=:$d HOME=$tmp XDG_CONFIG_HOME=$tmp/.config MONO_REGISTRY_PATH=$tmp/registry MONO_IOMAP=all \
  mono bin/xunit.console.exe bin/Dashboard.Tests.dll -noshadow -parallel none "$@" | tee $tmp/out.txt
rc=${PIPESTATUS[0]}
kill $xpid
line=$(grep -E "Total: [0-9]+" $tmp/out.txt | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
rm -rf $tmp
if [ -z "$line" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
