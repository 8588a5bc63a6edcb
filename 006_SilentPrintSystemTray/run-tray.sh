#!/bin/sh
# Starts the SilentPrint3 system tray under Xvfb:
#  - puts SilentPrint3_Client.config where the program reads it (/usr/share/SilentPrint3 Client/Configuration/),
#  - runs the program's installer mode, which writes hostIP, SPServiceIP, WebRoot and VirtualHosting,
#  - starts the tray (with Debian's trayer as the tray host when installed) under MONO_IOMAP=all,
#    since the program joins paths under the web root with backslashes.
# The service should be running (004: mono SilentPrint.exe /r, on 127.0.0.1:7183) and the web client
# site served from WEBROOT (007's run-site.sh puts it in SITE_DIR, default /var/tmp/silentprint-site).
# Arguments go to the program ("settings" opens Service Settings).
# Environment: WEBROOT (web client site folder), SERVICE (service address),
#              HOSTIP (address of the site's host; by default this machine's first IPv4 address, so the tray
#              names its dialogue files by the machine's name as the web client does for local requests),
#              TRAY_DISPLAY (first X display number xvfb-run tries, default 99).
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
WEBROOT=${WEBROOT:-${SITE_DIR:-/var/tmp/silentprint-site}}
SERVICE=${SERVICE:-http://127.0.0.1:7183/}
HOSTIP=${HOSTIP:-$(hostname -I | tr ' ' '\n' | grep -m1 -E '^[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+$' || true)}
CONF="/usr/share/SilentPrint3 Client"

dotnet build -v q -nologo "$HERE/SilentPrintSystemTray.csproj" >/dev/null
BIN=$(dirname "$(find "$HERE/bin" -name SilentPrintSystemTray.exe -path "*Debug*" | head -1)")
mkdir -p "$CONF/Configuration" "$CONF/Logs"
cp "$HERE/SilentPrint3_Client.config" "$CONF/Configuration/SilentPrint3_Client.config"
for d in Results Help Templates Job_Files Logs; do mkdir -p "$WEBROOT/$d"; done

export MONO_IOMAP=all
cd "$BIN"
mono SilentPrintSystemTray.exe "${HOSTIP:-127.0.0.1}" "$SERVICE" "${WEBROOT%/}" false
exec xvfb-run -a -n "${TRAY_DISPLAY:-99}" -s "-screen 0 1280x800x24" sh -c '
  if command -v trayer >/dev/null; then trayer --edge top --align right --widthtype request --height 24 & fi
  exec mono SilentPrintSystemTray.exe "$@"' tray "$@"
