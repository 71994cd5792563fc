#!/usr/bin/env bash
# Starts Dashboard as a user would: builds it if it is not built yet, runs the setup stand-in
# (it writes the installer's registry values only when they are missing), starts Xvfb when
# there is no display, then dbstart.exe with the given arguments (a .pimsxml file or a pims://
# link installs a package).
cd "$(dirname "$0")"
export MONO_IOMAP=all
# Without it HKLM lives in /etc/mono/registry, which only root may write.
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$HOME/.mono/registry}"
[ -f bin/dbstart.exe ] || bash build.sh || exit 1
mono bin/setup.exe || exit 1
# The default web browser and text editor (prefs iexplore.exe, Notepad's notepad.exe) are the
# stand-ins, found on PATH under those names.
mkdir -p bin/path
printf '#!/bin/sh\nexec "%s" "$@"\n' "$PWD/stubs/browser/browser" > bin/path/iexplore.exe
printf '#!/bin/sh\nexec "%s" "$@"\n' "$PWD/stubs/editor/editor" > bin/path/notepad.exe
chmod +x bin/path/*
export PATH="$PWD/bin/path:$PATH"
if [ -z "$DISPLAY" ]; then
  d=70; while [ -e /tmp/.X$d-lock ]; do d=$((d+1)); done
  Xvfb :$d -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
  export DISPLAY=:$d; sleep 1
  # A tray, so that the auto-hidden bar's icon can be clicked, and a window manager, so that
  # focus moves between windows and the bar is told when it loses it (auto-hide); no borders.
  command -v trayer >/dev/null && trayer --edge bottom --align right >/dev/null 2>&1 &
  command -v evilwm >/dev/null && evilwm --bw 0 >/dev/null 2>&1 &
fi
exec mono bin/dbstart.exe "$@"
