#!/usr/bin/env bash
# Installs Mono and MariaDB where they are missing, starts the database (db/start.sh), runs the
# tests against it and stops it.
set -e
cd "$(dirname "$0")"
if ! command -v mono > /dev/null || ! command -v mariadbd > /dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mariadb-server
fi
SINTEGRA_CONEXAO=$(bash db/start.sh)
export SINTEGRA_CONEXAO
trap 'kill $(cat "${SINTEGRA_DIR:-/tmp/sintegra-db}/mariadbd.pid")' EXIT
dotnet test tests
