#!/usr/bin/env bash
# Stand-in for the wireless data receiver (a device, not rebuilt): it plays the receiver on a
# virtual serial line (a pseudo terminal made by socat). Mono opens SerialPort.PortName as a
# path, so a link named COM3 in RecvMonitor's folder is the port COM3.
# Usage: receiver.sh LINK dr|mini FRAMES
#   dr    DR Series: sends each line of FRAMES followed by CR+LF
#   mini  DR-200mini (V-Format): answers #?II and #?IR with a 4-byte "$..\r" reply, ignores
#         other commands, then sends each 16-character line of FRAMES with no delimiter
# FRAMES holds one frame a line: 1 to 8 readings of 16 characters (ID, Cancel, Battery, value).
# The frames are sent once, 0.5 s apart; the receiver starts again after the port closes.
set -u
if [ "$1" = --device ]; then
  if [ "$2" = mini ]; then
    answered=0
    while [ $answered -lt 2 ] && IFS= read -r -N 4 cmd; do
      case "$cmd" in
        '#?II') printf '$00\r'; answered=$((answered + 1)) ;;
        '#?IR') printf '$01\r'; answered=$((answered + 1)) ;;
      esac
    done
    sleep 0.5
  fi
  while IFS= read -r frame; do
    if [ "$2" = mini ]; then printf '%s' "$frame"; else printf '%s\r\n' "$frame"; fi
    sleep 0.5
  done < "$3"
  exec cat > /dev/null
fi
# The device runs before the port opens (the DR-200mini's handshake waits only 100 ms);
# wait-slave lets socat end, and so start again, when the port closes.
while :; do
  socat EXEC:"bash $0 --device $2 $3" PTY,link="$1",raw,echo=0,wait-slave,pty-interval=0.01
done
