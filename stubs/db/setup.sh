#!/usr/bin/env bash
# Creates the host database on Debian's PostgreSQL (run as root; repeatable): starts the cluster on 127.0.0.1,
# creates the role and a fresh database, and loads schema.sql and seed.sql.
# The names below are those of the default connection string in stubs/Host/host-settings.ini:
#   Host=127.0.0.1;Port=5432;Database=hostdb;Username=hostuser;Password=hostpass
# (HOST_DB_NAME, HOST_DB_USER, HOST_DB_PASSWORD and HOST_DB_PORT change them; then set HOST_DB_CONNECTION to match).
set -euo pipefail
cd "$(dirname "$0")"

DB_NAME="${HOST_DB_NAME:-hostdb}"
DB_USER="${HOST_DB_USER:-hostuser}"
DB_PASSWORD="${HOST_DB_PASSWORD:-hostpass}"
DB_PORT="${HOST_DB_PORT:-5432}"

if ! command -v pg_lsclusters >/dev/null; then
    echo "PostgreSQL is not installed (apt-get install postgresql)" >&2
    exit 1
fi

# The cluster Debian's package made (the newest version if several); one is created if there is none.
cluster="$(pg_lsclusters --no-header | awk -v port="$DB_PORT" '$3 == port { print $1, $2 }' | sort -V | tail -n 1)"
if [ -z "$cluster" ]; then
    version="$(ls /usr/lib/postgresql | sort -V | tail -n 1)"
    pg_createcluster --port "$DB_PORT" "$version" main
    cluster="$version main"
fi
read -r version name <<<"$cluster"

# Listen on the loopback address only (conf.d is read after postgresql.conf).
echo "listen_addresses = '127.0.0.1'" > "/etc/postgresql/$version/$name/conf.d/host-stubs.conf"
if pg_lsclusters --no-header | awk -v v="$version" -v n="$name" '$1 == v && $2 == n { print $4 }' | grep -q online; then
    pg_ctlcluster "$version" "$name" restart
else
    pg_ctlcluster "$version" "$name" start
fi

for _ in $(seq 1 30); do
    if runuser -u postgres -- pg_isready -q -h 127.0.0.1 -p "$DB_PORT"; then break; fi
    sleep 1
done

export PGOPTIONS="-c client_min_messages=warning"

as_postgres() {
    runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 -h /var/run/postgresql -p "$DB_PORT" "$@"
}

as_postgres -d postgres -v user="$DB_USER" -v password="$DB_PASSWORD" <<'SQL'
SELECT format('CREATE ROLE %I LOGIN', :'user') WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = :'user') \gexec
SELECT format('ALTER ROLE %I LOGIN PASSWORD %L', :'user', :'password') \gexec
SQL
as_postgres -d postgres -v db="$DB_NAME" -v user="$DB_USER" <<'SQL'
SELECT format('DROP DATABASE IF EXISTS %I WITH (FORCE)', :'db') \gexec
SELECT format('CREATE DATABASE %I OWNER %I ENCODING %L TEMPLATE template0', :'db', :'user', 'UTF8') \gexec
SQL

export PGPASSWORD="$DB_PASSWORD"
psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$DB_PORT" -U "$DB_USER" -d "$DB_NAME" -f schema.sql -f seed.sql
echo "Host database $DB_NAME ready on 127.0.0.1:$DB_PORT (user $DB_USER)"
