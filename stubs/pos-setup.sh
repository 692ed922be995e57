#!/usr/bin/env bash
# Stand-in for the point-of-sale client's own setup, a separate program: starts PostgreSQL
# (Debian's packages) on port 5432, creates the role and database of EnviroumentCheckTask's
# connection string, registers the pgsql service and ClientType 1 in Mono's registry and writes
# the settings file beside the built program. Safe to run again.
set -e
cd "$(dirname "$0")/.."
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
ver=$(basename "$(dirname "$bin")")
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster -p 5432 "$ver" main
pg_ctlcluster "$ver" main status >/dev/null || pg_ctlcluster "$ver" main start
sql() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname='issfoodv6'")" = 1 ] || sql "CREATE ROLE issfoodv6 LOGIN PASSWORD 'YOUR_DB_PASSWORD'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname='isscyms3_branch'")" = 1 ] || sql "CREATE DATABASE isscyms3_branch OWNER issfoodv6"
csharp -e "var hklm = Microsoft.Win32.Registry.LocalMachine;
hklm.CreateSubKey(@\"SYSTEM\CurrentControlSet\services\pgsql\").SetValue(\"ImagePath\", \"\\\"$bin/pg_ctl\\\" runservice -N pgsql\");
hklm.CreateSubKey(@\"Software\evmetor\isshsk9\setup\").SetValue(\"ClientType\", \"1\");"
mkdir -p src/bin/Debug/net48
echo '<ClientConfig><ClientType>1</ClientType><MainPosIp>127.0.0.1</MainPosIp></ClientConfig>' > src/bin/Debug/net48/ClientConfig.xml
