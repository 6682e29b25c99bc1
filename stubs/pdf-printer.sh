#!/usr/bin/env bash
# Stand-in for a named printer: a CUPS queue "PDF" (Debian cups + printer-driver-cups-pdf) that turns
# every job into a PDF in ~/PDF of the user who prints (root: /root/PDF). Starts cupsd if it is not
# running and adds the queue once. Run as root.
set -u
pgrep -x cupsd >/dev/null || cupsd || exit 1
for i in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 ||
  lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpstat -p PDF
