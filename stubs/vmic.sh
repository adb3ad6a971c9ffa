#!/usr/bin/env bash
# Virtual microphone, a device stand-in: a PulseAudio daemon (stubs/vmic.pa) whose "VirtualMic"
# the game records from and whose "speaker" it plays to.
#   bash stubs/vmic.sh run COMMAND...   starts it if it isn't running, then runs COMMAND with it
#   bash stubs/vmic.sh speak FILE.wav   speaks FILE.wav into the microphone in real time
set -e
dir=${VMIC_DIR:-/tmp/rumblevoice-vmic}
export PULSE_RUNTIME_PATH=$dir PULSE_STATE_PATH=$dir PULSE_SERVER=unix:$dir/native XDG_RUNTIME_DIR=$dir
start() {
    pactl info >/dev/null 2>&1 && return
    mkdir -p "$dir" && chmod 700 "$dir"
    pulseaudio -n -F "$(dirname "$0")/vmic.pa" --daemonize=no --exit-idle-time=-1 --use-pid-file=no \
        -L "module-native-protocol-unix auth-anonymous=1 socket=$dir/native" >"$dir/log" 2>&1 &
    for i in $(seq 100); do
        pactl info >/dev/null 2>&1 && return
        sleep 0.1
    done
    echo "the virtual microphone did not start, see $dir/log" >&2
    exit 1
}
case "$1" in
    run) shift; start; exec "$@" ;;
    speak) start; paplay -d micfeed "$2" ;;
    *) echo "usage: $0 run COMMAND... | speak FILE.wav" >&2; exit 2 ;;
esac
