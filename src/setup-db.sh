#!/bin/sh
# Starts PostgreSQL if it is down and waits until it takes connections, makes the role and the database (default: velvalin) if they are missing,
# and loads the schema (Schema.sql beside this file; it only adds what is missing).
set -e
db=${1:-velvalin}
timeout 60 sh -c 'until pg_isready -q; do pg_ctlcluster 15 main start >/dev/null || sleep 1; done'
as_postgres() { runuser -u postgres -- psql -qAtX "$@"; }
[ "$(as_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'velvalin'")" = 1 ] || as_postgres -c "CREATE ROLE velvalin LOGIN PASSWORD 'velvalin'"
[ "$(as_postgres -c "SELECT 1 FROM pg_database WHERE datname = '$db'")" = 1 ] || as_postgres -c "CREATE DATABASE $db OWNER velvalin"
PGPASSWORD=velvalin PGOPTIONS='--client-min-messages=warning' psql -qX -v ON_ERROR_STOP=1 -h localhost -U velvalin -d "$db" -f "$(dirname "$0")/Schema.sql"
