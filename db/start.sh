#!/usr/bin/env bash
# Starts the local PostgreSQL server and creates the database "backend" from db/schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
command -v pg_ctlcluster >/dev/null || { apt-get update && apt-get install -y postgresql; }
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_ctlcluster "$version" main start 2>/dev/null || true
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'backend'\"" | grep -q 1 \
    || su postgres -c "createdb backend"
su postgres -c "psql -q -d backend" < schema.sql
