#!/usr/bin/env bash
# Starts (or stops) the local servers the program talks to, all on 127.0.0.1:
#   SQL Server stand-in (stubs/SqlServer) on 14330, login hd / secret, schema src/Database/HelpDesk.sql
#   Dovecot (Debian) IMAP on 10143 and POP3 on 10110, user helpdesk / secret (the password is also its XOAUTH2 token)
#   an SMTP server (Debian's python3-aiosmtpd) on 10025 that stores every mail it gets in the Maildir $ROOT/sent
# ROOT (HD_SERVICES) defaults to /tmp/hd-services; its mailboxes are $ROOT/mail/USER/Maildir.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
ROOT=${HD_SERVICES:-/tmp/hd-services}

stop() {
  for f in "$ROOT"/*.pid; do
    [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true
    rm -f "$f"
  done
  [ -f "$ROOT/dovecot.conf" ] && dovecot -c "$ROOT/dovecot.conf" stop 2>/dev/null || true
}

start() {
  stop
  mkdir -p "$ROOT/run" "$ROOT/mail" "$ROOT/sent/new" "$ROOT/sent/cur" "$ROOT/sent/tmp"
  chown -R mail:mail "$ROOT/mail"
  chmod 755 "$ROOT" "$ROOT/run"
  echo "helpdesk:{PLAIN}secret::::::" > "$ROOT/users"
  cat > "$ROOT/dovecot.conf" <<CONF
protocols = imap pop3
listen = 127.0.0.1
base_dir = $ROOT/run
state_dir = $ROOT/run
log_path = $ROOT/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login xoauth2 oauthbearer
mail_location = maildir:$ROOT/mail/%u/Maildir
passdb {
  driver = passwd-file
  args = $ROOT/users
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$ROOT/mail/%u
}
service imap-login {
  inet_listener imap {
    port = 10143
  }
  inet_listener imaps {
    port = 0
  }
}
service pop3-login {
  inet_listener pop3 {
    port = 10110
  }
  inet_listener pop3s {
    port = 0
  }
}
pop3_uidl_format = %08Xu%08Xv
first_valid_uid = 1
CONF
  dovecot -c "$ROOT/dovecot.conf"
  /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:10025 -c aiosmtpd.handlers.Mailbox "$ROOT/sent" > "$ROOT/smtp.log" 2>&1 &
  echo $! > "$ROOT/smtp.pid"
  # the stand-in loads the schema only into a data file without tables: start afresh when the schema changed
  # HD_SEED may name a file of first data loaded after the schema
  cat "$here/../src/Database/HelpDesk.sql" ${HD_SEED:+"$HD_SEED"} > "$ROOT/schema.new"
  cmp -s "$ROOT/schema.new" "$ROOT/schema.sql" || { mv "$ROOT/schema.new" "$ROOT/schema.sql"; rm -f "$ROOT"/helpdesk.db*; }
  dotnet "$here/SqlServer/bin/SqlServerStandIn.dll" --port 14330 --user hd --password secret \
    --schema "$ROOT/schema.sql" --data "$ROOT/helpdesk.db" > "$ROOT/sqlserver.log" 2>&1 &
  echo $! > "$ROOT/sqlserver.pid"
  for i in $(seq 1 100); do
    grep -q "listening" "$ROOT/sqlserver.log" 2>/dev/null && return 0
    sleep 0.2
  done
  echo "the SQL Server stand-in did not start:"; cat "$ROOT/sqlserver.log"; exit 1
}

case "${1:-start}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: $0 [start|stop]"; exit 2 ;;
esac
