#!/bin/bash
# Stand-in for IIS: nginx on 127.0.0.1:$PORT (8080) before fastcgi-mono-server4, serving $SITE (the site's src folder).
port=${PORT:-8080} site=$(realpath "${SITE:-$(dirname "$0")/../SilverlightApplication2.Web/src}") run=$(mktemp -d)
[ -f "$site/App_Data/Database1.db" ] || sqlite3 "$site/App_Data/Database1.db" < "$site/App_Data/Database1.sql"
cat > "$run/nginx.conf" <<CONF
pid nginx.pid;
events {}
http {
	server {
		listen 127.0.0.1:$port;
		root $site;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_split_path_info ^(.+?\.axd)(/.*)$;
			fastcgi_param PATH_INFO \$fastcgi_path_info;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$((port + 1));
		}
	}
}
CONF
trap 'kill $(jobs -p); wait; rm -r "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
nginx -p "$run" -c nginx.conf -g 'daemon off;' &
wait
