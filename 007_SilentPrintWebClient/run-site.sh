#!/bin/sh
# Starts the web client: puts the site (Default.aspx, Web.config, bin/, Images, Scripts, Settings) in place,
# puts a plain SilentPrint3_Interface.config where Mono's CommonApplicationData is, and serves the
# site with fastcgi-mono-server4 behind nginx, both on 127.0.0.1.
#   run-site.sh          build, put in place and start (page: http://127.0.0.1:${SITE_PORT}/Default.aspx)
#   run-site.sh stop     stop both
# Debian packages: mono-complete mono-fastcgi-server4 nginx-light libjs-jquery
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
SITE_DIR=${SITE_DIR:-/var/tmp/silentprint-site}
RUN_DIR=${RUN_DIR:-/var/tmp/silentprint-site-run}
SITE_PORT=${SITE_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
CONFIG_DIR="/usr/share/SilentPrint3 Client/Configuration"

stop() {
    [ -f "$RUN_DIR/nginx.pid" ] && kill "$(cat "$RUN_DIR/nginx.pid")" 2>/dev/null || true
    [ -f "$RUN_DIR/fastcgi.pid" ] && kill "$(cat "$RUN_DIR/fastcgi.pid")" 2>/dev/null || true
    rm -f "$RUN_DIR/nginx.pid" "$RUN_DIR/fastcgi.pid"
}

if [ "$1" = "stop" ]; then stop; exit 0; fi
stop

dotnet build "$HERE/SilentPrintWebClient.csproj" -nologo -v q

mkdir -p "$SITE_DIR/bin" "$SITE_DIR/Images" "$SITE_DIR/Scripts" "$RUN_DIR/logs"
cp "$HERE/Default.aspx" "$HERE/Web.config" "$SITE_DIR/"
cp "$HERE"/bin/*.dll "$SITE_DIR/bin/"
cp "$HERE"/Images/* "$SITE_DIR/Images/"
cp "$HERE"/Scripts/* "$SITE_DIR/Scripts/"
cp /usr/share/javascript/jquery/jquery.min.js "$SITE_DIR/Scripts/"
for d in Results Logs Job_Files Templates Settings; do mkdir -p "$SITE_DIR/$d"; done
[ -f "$SITE_DIR/Settings/TextFileSettings" ] || cp "$HERE/Settings/TextFileSettings" "$SITE_DIR/Settings/"

mkdir -p "$CONFIG_DIR" "/usr/share/SilentPrint3 Client/Logs"
[ -f "$CONFIG_DIR/SilentPrint3_Interface.config" ] || cp "$HERE/Configuration/SilentPrint3_Interface.config" "$CONFIG_DIR/"

cat > "$RUN_DIR/nginx.conf" <<NGINX
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/logs/error.log;
events { worker_connections 64; }
http {
    access_log $RUN_DIR/logs/access.log;
    client_body_temp_path $RUN_DIR/body;
    fastcgi_temp_path $RUN_DIR/fastcgi_temp;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$SITE_PORT;
        root $SITE_DIR;
        index Default.aspx;
        location ~ ^/(Images|Scripts)/ { }
        # The tray opens the site through the web server's application redirect
        location ~ ^/GoToApplication\.aspx/[^/]*/?(.*)\$ { return 302 /\$1\$is_args\$args; }
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_index Default.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
NGINX

MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE_DIR"/ /socket=tcp:127.0.0.1:$FASTCGI_PORT \
    > "$RUN_DIR/logs/fastcgi.log" 2>&1 &
echo $! > "$RUN_DIR/fastcgi.pid"
for i in $(seq 60); do
    bash -c "echo > /dev/tcp/127.0.0.1/$FASTCGI_PORT" 2>/dev/null && break
    sleep 0.5
done
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR"
echo "Web client: http://127.0.0.1:$SITE_PORT/Default.aspx"
