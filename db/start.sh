#!/usr/bin/env bash
# Starts a MariaDB server of its own on 127.0.0.1 (port SINTEGRA_PORTA, default 3307; data in
# SINTEGRA_DIR, default /tmp/sintegra-db), creates the database sintegra and its user, loads
# db/sintegra.sql and prints the connection string. Stop it with: kill $(cat /tmp/sintegra-db/mariadbd.pid)
set -e
DIR=${SINTEGRA_DIR:-/tmp/sintegra-db}
PORTA=${SINTEGRA_PORTA:-3307}
rm -rf "$DIR"
mkdir -p "$DIR"
mariadb-install-db --user=root --datadir="$DIR/data" > "$DIR/install.log" 2>&1
mariadbd --no-defaults --user=root --datadir="$DIR/data" --bind-address=127.0.0.1 --port="$PORTA" \
  --socket="$DIR/mariadbd.sock" --pid-file="$DIR/mariadbd.pid" --skip-name-resolve > "$DIR/mariadbd.log" 2>&1 &
for i in $(seq 60); do
  mariadb-admin --socket="$DIR/mariadbd.sock" -uroot ping > /dev/null 2>&1 && break
  sleep 1
done
mariadb --socket="$DIR/mariadbd.sock" -uroot -e "CREATE DATABASE sintegra;
  CREATE USER 'sintegra'@'127.0.0.1' IDENTIFIED BY 'sintegra';
  GRANT ALL ON sintegra.* TO 'sintegra'@'127.0.0.1';"
mariadb --socket="$DIR/mariadbd.sock" -uroot sintegra < "$(dirname "$0")/sintegra.sql"
echo "Server=127.0.0.1;Port=$PORTA;Database=sintegra;User ID=sintegra;Password=sintegra"
