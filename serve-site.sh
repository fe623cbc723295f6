#!/usr/bin/env bash
# Serves an ASP.NET site folder (its markup, web.config and bin/) on 127.0.0.1 under Mono:
# fastcgi-mono-server4 behind nginx, both in the foreground until Ctrl-C.
#   bash serve-site.sh SITE_FOLDER [PORT]      e.g. bash serve-site.sh 007_Campaigns/src 8080
set -euo pipefail
site=$(cd "$1" && pwd); port=${2:-8080}; fcgi=$((port + 1000))
scratch=$(mktemp -d /tmp/site.XXXXXX)
mkdir -p "$scratch/tmp"
cat > "$scratch/nginx.conf" <<CONF
daemon off;
pid $scratch/nginx.pid;
error_log $scratch/error.log;
events { worker_connections 64; }
http {
  access_log $scratch/access.log;
  client_body_temp_path $scratch/tmp; proxy_temp_path $scratch/tmp; fastcgi_temp_path $scratch/tmp;
  uwsgi_temp_path $scratch/tmp; scgi_temp_path $scratch/tmp;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$fcgi > "$scratch/fastcgi.log" 2>&1 &
fpid=$!
trap 'kill $fpid 2>/dev/null; rm -rf "$scratch"' EXIT
echo "serving $site on http://127.0.0.1:$port/ (logs in $scratch)"
nginx -c "$scratch/nginx.conf"
