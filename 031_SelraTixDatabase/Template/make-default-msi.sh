#!/bin/sh
# Builds Default.msi, the template that new databases and builds start from, with msitools (Debian packages
# wixl and msitools): wixl gives the summary information of a compressed package of schema 500, then its tables
# are dropped and the tables of idt/ imported (standard sequences, empty core tables, _Validation rows).
set -e
cd "$(dirname "$0")"
rm -f Default.msi
wixl -o Default.msi Default.wxs
for table in $(msiinfo tables Default.msi | grep -v '^_'); do
    msibuild Default.msi -q "DROP TABLE \`$table\`"
done
for idt in idt/*.idt; do
    msibuild Default.msi -i "$idt"
done
