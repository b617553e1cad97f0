#!/usr/bin/env bash
# Starts what Silvertool-sync and its tests need on this machine, when not already running:
# MariaDB with the user silvertool and the demo databases, an X display :99 with a tray (trayer).
set -e
cd "$(dirname "$0")"
if ! mariadb -uroot -e "SELECT 1" >/dev/null 2>&1; then
  /etc/init.d/mariadb start >/dev/null || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 30); do mariadb -uroot -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -uroot -e "CREATE USER IF NOT EXISTS 'silvertool'@'localhost' IDENTIFIED BY 'silvertool';
  CREATE USER IF NOT EXISTS 'silvertool'@'127.0.0.1' IDENTIFIED BY 'silvertool';
  GRANT ALL ON *.* TO 'silvertool'@'localhost'; GRANT ALL ON *.* TO 'silvertool'@'127.0.0.1';"
for base in silvertool_serveur silvertool_poste; do
  if ! mariadb -uroot -e "USE $base" 2>/dev/null; then
    mariadb -uroot -e "CREATE DATABASE $base"
    mariadb -uroot $base < SilverToolSync/sql/silvertool-sync.sql
  fi
done
mariadb -uroot silvertool_serveur -e "INSERT IGNORE INTO clients VALUES
  ('C1','Dupont','Paris','0102030405',CURDATE(),CURTIME(),NULL,''), ('C2','Martin','Lyon','0405060708',CURDATE(),CURTIME(),NULL,''),
  ('C3','Durand','Nantes','0203040506',CURDATE(),CURTIME(),NULL,'');
  INSERT IGNORE INTO produits VALUES ('P1','Stylo',1.5,100,CURDATE(),CURTIME(),NULL,''), ('P2','Cahier',3.2,50,CURDATE(),CURTIME(),NULL,'');"
if ! DISPLAY=:99 xdpyinfo >/dev/null 2>&1; then
  (Xvfb :99 -screen 0 1400x900x24 >/dev/null 2>&1 &)
  sleep 1
  (DISPLAY=:99 trayer --edge bottom --align right --widthtype request --height 32 >/dev/null 2>&1 &)
fi
# Stand-ins of stubs/: the server's web pages on 8081, the poste's on 8082 (its Silvertool folder as web root),
# and Debian's pyftpdlib on 127.0.0.1:21 serving the exports of the server's web services.
export SILVERTOOL_FTP_DIR=/tmp/silvertool-ftp
mkdir -p /tmp/silvertool-serveur /tmp/silvertool-poste $SILVERTOOL_FTP_DIR
ouvert() { (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null; }
ouvert 8081 || (php -d post_max_size=0 -d memory_limit=1G -S 127.0.0.1:8081 -t /tmp/silvertool-serveur stubs/silvertool-web/router.php >/tmp/silvertool-serveur-web.log 2>&1 &)
ouvert 8082 || (php -d post_max_size=0 -d memory_limit=1G -S 127.0.0.1:8082 -t /tmp/silvertool-poste stubs/silvertool-web/router.php >/tmp/silvertool-poste-web.log 2>&1 &)
ouvert 21 || (/usr/bin/python3 stubs/ftp/ftp-serveur.py $SILVERTOOL_FTP_DIR >/tmp/silvertool-ftp.log 2>&1 &)
for port in 8081 8082 21; do for i in $(seq 20); do ouvert $port && break; sleep 0.5; done; done
