#!/usr/bin/env bash
# Starts the local services that the tests and programs use: CUPS with the PDF queue (each job lands as a PDF in ~/PDF) and an SMTP server.
set -eu
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 1 20); do lpstat -r >/dev/null 2>&1 && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
# SMTP on 127.0.0.1:2525 (Debian's python3-aiosmtpd): every mail received is kept in the Maildir /var/mail/silentprint.
mkdir -p /var/mail/silentprint/tmp /var/mail/silentprint/new /var/mail/silentprint/cur
pgrep -f 'aiosmtpd.handlers.Mailbox' >/dev/null || (setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /var/mail/silentprint >/dev/null 2>&1 < /dev/null &)
