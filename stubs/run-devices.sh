#!/usr/bin/env bash
# Starts the stand-ins for a manual run: builds the native ones (make), starts the motor controller
# stand-in (motor_device.py) on a new pty linked at $MELLENIA_TTY (default /tmp/ttyMellenia0), logging
# to $MELLENIA_DEVICE_LOG (default /tmp/mellenia-device.log), and sets the environment of the others:
# LD_PRELOAD (pty shim), MONO_CFG_DIR (SDL map to the joystick stand-in, sticks from
# $MELLENIA_JOYSTICK_FILE, default stubs/joystick.txt) and PATH (xdg-open stand-in). Then it runs the
# command after "--" in that environment and stops the device when it ends; with no command it
# prints the environment and waits (Ctrl-C stops it).
# Usage: stubs/run-devices.sh [motor_device.py options...] [-- command...]
#   e.g. stubs/run-devices.sh --address 130 -- mono bin/Mellenia.exe
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
make -s -C "$here"
args=()
while [ $# -gt 0 ] && [ "$1" != -- ]; do args+=("$1"); shift; done
[ $# -gt 0 ] && shift
tty=${MELLENIA_TTY:-/tmp/ttyMellenia0}
rm -f "$tty"
python3 "$here/motor_device.py" --link "$tty" --log "${MELLENIA_DEVICE_LOG:-/tmp/mellenia-device.log}" "${args[@]}" &
dev=$!
trap 'kill $dev 2>/dev/null || true' EXIT
for _ in $(seq 50); do [ -e "$tty" ] && break; sleep 0.1; done
export LD_PRELOAD="$here/build/ptyshim.so${LD_PRELOAD:+:$LD_PRELOAD}"
export MONO_CFG_DIR="$here/build/monocfg" PATH="$here:$PATH"
export MELLENIA_JOYSTICK_FILE=${MELLENIA_JOYSTICK_FILE:-$here/joystick.txt}
if [ $# -gt 0 ]; then "$@"; exit; fi
echo "device on $tty; environment for the program:"
echo "export LD_PRELOAD=$LD_PRELOAD MONO_CFG_DIR=$MONO_CFG_DIR MELLENIA_JOYSTICK_FILE=$MELLENIA_JOYSTICK_FILE PATH=$here:\$PATH"
wait $dev
