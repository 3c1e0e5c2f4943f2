#!/bin/bash
# host.sh: sets up what the register needs on this Debian machine (Mono, an Xvfb display for the
# message boxes, CUPS with a CUPS-PDF queue as the printer), then runs its arguments.
# Usage: ./host.sh dotnet run --project src
set -e

need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v Xvfb >/dev/null || need="$need xvfb"
command -v cupsd >/dev/null || need="$need cups"
[ -e /usr/lib/cups/backend/cups-pdf ] || need="$need printer-driver-cups-pdf"
command -v pdftotext >/dev/null || need="$need poppler-utils"
command -v tmux >/dev/null || need="$need tmux"
command -v xdotool >/dev/null || need="$need xdotool"
if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi

# the display for the message boxes
if [ -z "$DISPLAY" ]; then
    # an Xvfb that is gone can leave its lock and socket behind
    if ! kill -0 $(cat /tmp/.X99-lock 2>/dev/null) 2>/dev/null; then
        rm -f /tmp/.X99-lock /tmp/.X11-unix/X99
        Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
    fi
    export DISPLAY=:99
    for i in $(seq 50); do [ -e /tmp/.X11-unix/X99 ] && break; sleep 0.2; done
fi

# the printer: CUPS with a CUPS-PDF queue, made the default
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
    cupsd </dev/null >/dev/null 2>&1
    for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpoptions -d PDF >/dev/null

# database.cs joins its paths with a backslash
export MONO_IOMAP=all

exec "$@"
