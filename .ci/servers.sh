#!/bin/bash
# Installs, sets up and starts the servers the Core tests talk to, as plain background daemons on
# 127.0.0.1 (no systemd); safe to run again. Run as root: `bash .ci/servers.sh` (.ci/run calls it).
# One fixed test user everywhere, name and password: ghosttest / ghosttest
#   PostgreSQL 15  127.0.0.1:5432, role and database ghosttest; ODBC DSN GhostTest (odbc-postgresql)
#   sshd           127.0.0.1:2222, Unix user ghosttest, password sign-in
#   slapd          ldap://127.0.0.1:389, base dc=ghost,dc=test (the default search base), admin
#                  cn=admin,dc=ghost,dc=test / ghostadmin; test user DN uid=ghosttest,dc=ghost,dc=test,
#                  uid ghosttest, password ghosttest, mail ghosttest@ghost.test. Mono's DirectoryServices
#                  binds simply with the user name as given, and slapd takes only a DN there: sign in
#                  with the DN. The entry also carries the Active Directory attributes that
#                  LdapHelper.GetLdapUser searches for (objectClass user, objectCategory person,
#                  sAMAccountName = the DN, the name it binds with).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
up() { (echo > "/dev/tcp/127.0.0.1/$1") 2> /dev/null; }
debconf-set-selections << 'EOF'
slapd slapd/domain string ghost.test
slapd shared/organization string Ghost
slapd slapd/password1 password ghostadmin
slapd slapd/password2 password ghostadmin
EOF
pkgs="postgresql-15 unixodbc odbc-postgresql openssh-server slapd ldap-utils"
apt-get install -y -qq $pkgs > /dev/null 2>&1 || { apt-get update -qq && apt-get install -y -qq $pkgs > /dev/null; }

up 5432 || pg_ctlcluster 15 main start
runuser -u postgres -- psql -qtAc "SELECT 1 FROM pg_roles WHERE rolname = 'ghosttest'" | grep -q 1 ||
  runuser -u postgres -- psql -qc "CREATE ROLE ghosttest LOGIN PASSWORD 'ghosttest'" -c "CREATE DATABASE ghosttest OWNER ghosttest"
grep -q '^\[GhostTest\]' /etc/odbc.ini ||
  printf '[GhostTest]\nDriver = PostgreSQL Unicode\nServername = 127.0.0.1\nPort = 5432\nDatabase = ghosttest\n' >> /etc/odbc.ini

id ghosttest > /dev/null 2>&1 || useradd -m -s /bin/bash ghosttest
echo ghosttest:ghosttest | chpasswd
mkdir -p /run/sshd && ssh-keygen -A > /dev/null
up 2222 || /usr/sbin/sshd -o ListenAddress=127.0.0.1:2222 -o PasswordAuthentication=yes -o UsePAM=no

install -d -o openldap -g openldap /run/slapd
up 389 || slapd -h "ldap://127.0.0.1/ ldapi:///" -u openldap -g openldap
for i in $(seq 50); do up 389 && break; sleep 0.1; done
ldapsearch -Q -LLL -Y EXTERNAL -H ldapi:/// -b cn=schema,cn=config cn='{*}ad' dn | grep -q dn: ||
  ldapmodify -Q -Y EXTERNAL -H ldapi:/// > /dev/null << 'EOF'
dn: cn=ad,cn=schema,cn=config
changetype: add
objectClass: olcSchemaConfig
cn: ad
olcAttributeTypes: ( 1.2.840.113556.1.4.221 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
olcAttributeTypes: ( 1.2.840.113556.1.4.782 NAME 'objectCategory' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
olcObjectClasses: ( 1.2.840.113556.1.5.9 NAME 'user' AUXILIARY MAY ( sAMAccountName $ objectCategory ) )

dn: olcDatabase={-1}frontend,cn=config
changetype: modify
replace: olcDefaultSearchBase
olcDefaultSearchBase: dc=ghost,dc=test

dn: olcDatabase={1}mdb,cn=config
changetype: modify
replace: olcRootPW
olcRootPW: ghostadmin
EOF
ldapsearch -x -H ldap://127.0.0.1/ -b uid=ghosttest,dc=ghost,dc=test -s base > /dev/null 2>&1 ||
  ldapadd -x -H ldap://127.0.0.1/ -D cn=admin,dc=ghost,dc=test -w ghostadmin > /dev/null << 'EOF'
dn: uid=ghosttest,dc=ghost,dc=test
objectClass: inetOrgPerson
objectClass: user
uid: ghosttest
cn: Ghost Test
sn: Test
mail: ghosttest@ghost.test
userPassword: ghosttest
objectCategory: person
sAMAccountName: uid=ghosttest,dc=ghost,dc=test
EOF
