#!/bin/bash
# Starts the site, in the place of IIS: nginx on 127.0.0.1:$PORT (8080) in front of fastcgi-mono-server4,
# serving $SITE (002_SilverlightApplication2Web/src); creates App_Data/Database1.db from Database1.sql when missing.
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
site=$(cd "${SITE:-$here/../002_SilverlightApplication2Web/src}" && pwd)
[ -f "$site/App_Data/Database1.db" ] || sqlite3 "$site/App_Data/Database1.db" < "$site/App_Data/Database1.sql"
run=$(mktemp -d)
mkdir "$run/tmp"
sed "s|@PORT@|$port|; s|@FASTCGI@|$((port + 1))|; s|@SITE@|$site|" "$here/nginx.conf" > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
nginx -p "$run" -c nginx.conf -g 'daemon off;' &
wait
