#!/usr/bin/env bash
# Builds and starts the site on 127.0.0.1:$PORT (8080): fastcgi-mono-server4 on $FASTCGI_PORT (9000)
# behind nginx. SITE names another, already built web root (the tests' copy). Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
if [ -z "$SITE" ]; then
  dotnet build src
  SITE=src
fi
SITE=$(realpath "$SITE")
mkdir -p "$SITE/TempPhotos" "$SITE/ProjectReports"
[ -f "$SITE/App_Data/library.db" ] || sqlite3 "$SITE/App_Data/library.db" < "$SITE/App_Data/schema.sql"
RUN=$(mktemp -d)
sed "s|@RUN@|$RUN|g; s|@PORT@|$PORT|; s|@SITE@|$SITE|; s|@FASTCGI_PORT@|$FASTCGI_PORT|" nginx.conf > "$RUN/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT
trap 'exit' INT TERM
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT &
nginx -c "$RUN/nginx.conf" -p "$RUN" &
echo "The site: http://127.0.0.1:$PORT/journalreport.aspx"
wait -n
