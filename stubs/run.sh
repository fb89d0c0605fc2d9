#!/bin/bash
# Runs a command with the serial modules' stand-in: builds the preload library, starts
# modsim.py in DIRECTORY (COM0, COM1 appear there), runs the command there with LD_PRELOAD and
# MONO_IOMAP=all, stops the simulator and returns the command's exit code.
# Usage: stubs/run.sh DIRECTORY COMMAND [ARGS...]
stubs=$(cd "$(dirname "$0")" && pwd)
dir=$1
shift
mkdir -p "$dir" "$stubs/obj"
gcc -shared -fPIC -O2 -o "$stubs/obj/ptyfix.so" "$stubs/ptyfix.c" -ldl || exit 1
python3 "$stubs/modsim.py" "$dir" &
sim=$!
for i in $(seq 50); do [ -e "$dir/COM1" ] && break; sleep 0.1; done
(cd "$dir" && LD_PRELOAD="$stubs/obj/ptyfix.so" MONO_IOMAP=all "$@")
rc=$?
kill $sim
rm -f "$dir/COM0" "$dir/COM1" "$dir/slot.sel"
exit $rc
