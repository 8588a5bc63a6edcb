#!/usr/bin/env bash
# Starts the service in-process (SilentPrint.exe /r) from its build folder; it answers at
# http://127.0.0.1:7183/ unless its settings file names another port, and runs until
# http_func_kill_service. It builds 004_MireTra/SilentPrint.csproj first.
# The settings file lives in the service folder (CommonApplicationData, /usr/share under Mono).
# Its licence server address is set to 127.0.0.1, where no licence server listens.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
settings_dir=/usr/share/SilentPrint3
settings="$settings_dir/config.spc"
licence_server="${SP_LICENCE_SERVER:-http://127.0.0.1:1/lic/}"
mkdir -p "$settings_dir"
if [ ! -f "$settings" ]; then
    printf '<?xml version="1.0" encoding="utf-8"?>\n<settings>\n  <port>7183</port>\n  <address>%s</address>\n</settings>\n' "$licence_server" > "$settings"
elif grep -q '<address>' "$settings"; then
    sed -i "s|<address>[^<]*</address>|<address>$licence_server</address>|" "$settings"
else
    sed -i "s|</settings>|  <address>$licence_server</address>\n</settings>|" "$settings"
fi
dotnet build -v q -nologo "$here/SilentPrint.csproj" >/dev/null
cd "$here/bin/SilentPrint/Debug/net48"
MONO_IOMAP=all exec mono SilentPrint.exe /r
