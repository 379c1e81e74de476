#!/usr/bin/env bash
# Starts pelviNix or fenriTra here, under Mono: MariaDB with stubs/syvonix4.sql loaded, the stand-in
# tracking service on stubs/sample-data.json, SYVONIX_API_URL and SYVONIX_PING_HOST pointing at this
# machine. The worker's log file (C:\LogError\ProgramLog...txt) lands in run/. Stop it with Ctrl-C.
# Usage: bash start-worker.sh pelviNix|fenriTra
set -euo pipefail
cd "$(dirname "$0")"
case "${1:-}" in
  pelviNix|fenriTra) ;;
  *) echo "usage: bash start-worker.sh pelviNix|fenriTra" >&2; exit 2 ;;
esac
dotnet build syvonix.sln -nologo -v q
bash .ci/prepare-mariadb
mysql -uroot -pYOUR_DB_PASSWORD -e "DROP DATABASE IF EXISTS syvonix4;"
mysql -uroot -pYOUR_DB_PASSWORD < stubs/syvonix4.sql
mkdir -p run
mono stubs/TrackingService/bin/Debug/net48/TrackingService.exe 8085 stubs/sample-data.json > run/tracking-service.log &
service=$!
trap 'kill $service' EXIT
sleep 2
cd run
SYVONIX_API_URL=http://127.0.0.1:8085/apiKeyfunctions.php SYVONIX_PING_HOST=127.0.0.1 \
  xvfb-run -a mono "../$1/bin/Debug/net48/$1.exe"
