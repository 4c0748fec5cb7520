#!/usr/bin/env bash
# Builds and runs the suite under Mono.
#   ./build.sh test               build everything and run every test assembly under tests/
#   ./build.sh run <Program> [..] build if needed and start one program
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
export MONO_IOMAP=all
# The handheld's fonts (stubs/fonts/fonts.conf).
export FONTCONFIG_FILE=$ROOT/stubs/fonts/fonts.conf

build_native() {
  mkdir -p stubs/native/out
  for src in stubs/native/*.c; do
    [ -e "$src" ] || continue
    name=$(basename "$src" .c)
    case $name in
      coredll) libs="-lX11 -lrt -lpthread" ;;
      crypt32) libs="-lcrypto" ;;
      *) libs="" ;;
    esac
    gcc -shared -fPIC -O2 -Wall -o "stubs/native/out/lib$name.so" "$src" $libs
  done
  # IQImage imports "Coredll": Mono looks the name up case-sensitively.
  if [ -e stubs/native/out/libcoredll.so ]; then ln -sf libcoredll.so stubs/native/out/libCoredll.so; fi
}

build() {
  build_native
  dotnet build Suite.sln -nologo -v q -clp:ErrorsOnly
  # Mono finds [DllImport("coredll.dll")] as libcoredll.so beside the assembly.
  find . -type d -path '*/bin/Debug/net48' -not -path './.git/*' | while read -r dir; do
    cp stubs/native/out/*.so "$dir"/ 2>/dev/null || true
  done
}

with_display() {
  if [ -z "${DISPLAY:-}" ]; then
    Xvfb :97 -screen 0 1024x768x24 -nolisten tcp >/dev/null 2>&1 &
    XVFB=$!
    trap 'kill $XVFB 2>/dev/null || true' EXIT
    export DISPLAY=:97
    sleep 1
  fi
}

exe_of() {
  find . -path "*/bin/Debug/net48/$1.exe" -not -path './tests/*' -not -path './.git/*' | head -n 1
}

case "${1:-}" in
  test)
    build
    runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472" -name xunit.console.exe | head -n 1)
    mapfile -t assemblies < <(find tests -path '*/bin/Debug/net48/*.Tests.dll' | sort)
    if [ ${#assemblies[@]} -eq 0 ]; then echo "no test assemblies"; exit 1; fi
    mkdir -p /Honeywell "/My Documents"
    with_display
    set +e
    mono "$runner" "${assemblies[@]}" -parallel none -noshadow -xml TestResults.xml
    status=$?
    set -e
    # The summary in the plain form that CI reads.
    python3 - <<'PY' || true
import xml.etree.ElementTree as E
r = E.parse("TestResults.xml").getroot().findall("assembly")
print(f"{sum(int(a.get('passed')) for a in r)} passed, {sum(int(a.get('failed')) + int(a.get('errors', 0)) for a in r)} failed, {sum(int(a.get('skipped')) for a in r)} skipped")
PY
    exit $status
    ;;
  run)
    prog=${2:?usage: ./build.sh run <Program> [args]}
    shift 2
    [ -n "$(exe_of "$prog")" ] || build
    exe=$(exe_of "$prog")
    [ -n "$exe" ] || { echo "no program $prog"; exit 1; }
    mkdir -p /Honeywell "/My Documents"
    # GPSdemo: the receiver's port GPD1: in the working folder is the NMEA file given.
    if [ "$prog" = GPSdemo ] && [ $# -gt 0 ]; then ln -sfn "$(cd "$OLDPWD" && realpath -- "$1")" "GPD1:"; shift; fi
    if [ "$prog" = PELLELIX ] && ! pgrep -f '^mono .*WpaSupplicant\.exe' >/dev/null; then
      # PELLELIX talks to the supplicant stand-in: it runs in the background while the window is open.
      [ -n "$(exe_of WpaSupplicant)" ] || build
      mono "$(exe_of WpaSupplicant)" -i wlan0 -c /Honeywell/wpa_supplicant.conf &
      trap "kill $! 2>/dev/null || true" EXIT
      sleep 1
      mono "$exe" "$@"
      exit
    fi
    exec mono "$exe" "$@"
    ;;
  *)
    echo "usage: ./build.sh test | ./build.sh run <Program> [args]"
    exit 2
    ;;
esac
