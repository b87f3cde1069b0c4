#!/usr/bin/env bash
# Starts the directory stand-in for the media API's directory sign-in (022): OpenLDAP's slapd, run as the current
# user (no system service) on ldap://127.0.0.1:PORT/ (plain LDAP), from a temporary folder, with the schema in
# directory.schema and the entries in seed.ldif (base dc=example,dc=com, users under ou=People).
# usage: start.sh [port] [folder]; stays in the foreground until stopped (default port 8389, folder from mktemp).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8389}
dir=${2:-$(mktemp -d)}
mkdir -p "$dir/db"
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include "$here/directory.schema"
pidfile "$dir/slapd.pid"
modulepath /usr/lib/ldap
moduleload back_mdb
access to attrs=userPassword by anonymous auth by * none
access to * by * read
database mdb
suffix "dc=example,dc=com"
directory "$dir/db"
CONF
/usr/sbin/slapadd -q -f "$dir/slapd.conf" -l "$here/seed.ldif"
echo "directory stand-in on ldap://127.0.0.1:$port/ (base dc=example,dc=com), folder $dir"
exec /usr/sbin/slapd -d 0 -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"
