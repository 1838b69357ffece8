#!/usr/bin/env bash
# Starts PostgreSQL and creates the role, the database (default zenlerex, or $1) and the tables
# where they are missing; saved schemes stay.
set -e
DB=${1:-zenlerex}
cd "$(dirname "$0")"
pg_ctlcluster "$(ls /etc/postgresql | tail -1)" main start 2>/dev/null || true
until pg_isready -q -h 127.0.0.1; do sleep 1; done
sql() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'zenlerex'")" = 1 ] || sql "CREATE ROLE zenlerex LOGIN PASSWORD 'zenlerex'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = '$DB'")" = 1 ] || sql "CREATE DATABASE $DB OWNER zenlerex"
PGPASSWORD=zenlerex psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U zenlerex -d "$DB" -f schema.sql
