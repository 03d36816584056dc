#!/bin/bash
# Starts a private MariaDB (Debian's mariadb-server) for the SQL interface stand-in, inside the
# network namespace "fohb" (made by fohb-net.sh), listening on 127.0.0.1:3306 there, and loads the
# app's schema into the database "fohb" for the user "fohb" (password "fohb"). Needs root.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
DATA=${FOHB_DB_DIR:-/tmp/fohb-mariadb}
SOCK=$DATA/mysqld.sock
if ! [ -S "$SOCK" ] || ! mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
    if ! [ -d "$DATA/mysql" ]; then
        mkdir -p "$DATA"
        mariadb-install-db --datadir="$DATA" --user=root --auth-root-authentication-method=socket >/dev/null
    fi
    ip netns exec fohb mariadbd --datadir="$DATA" --socket="$SOCK" --user=root --bind-address=127.0.0.1 --port=3306 \
        --pid-file="$DATA/mysqld.pid" --log-error="$DATA/error.log" --skip-log-bin >/dev/null 2>&1 &
    for i in $(seq 1 60); do
        mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break
        sleep 0.5
    done
fi
mariadb --socket="$SOCK" -uroot <<SQL
CREATE DATABASE IF NOT EXISTS fohb CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'fohb'@'127.0.0.1' IDENTIFIED BY 'fohb';
GRANT ALL ON fohb.* TO 'fohb'@'127.0.0.1';
SQL
mariadb --socket="$SOCK" -uroot fohb < "$HERE/../src/IXRAREX/SQL/fohb_schema.sql"
echo "MariaDB ready: 127.0.0.1:3306 in namespace fohb, database fohb, user fohb"
