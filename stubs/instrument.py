#!/usr/bin/env python3
"""Stand-in for 006's instrument (the device is not rebuilt; this lets the program's code run).

Its command texts are hidden, and the program writes each command with no line end, so this
stand-in takes every burst of bytes (ended by a short silence) as one command and answers it with
the --reply text, the same for every command (default: no answer). It makes a pty pair and links
the program's end as the given /dev/ttyUSB<n> (removed again on exit, SIGTERM or SIGINT), like
stubs/hub.py. --record FILE appends every byte received to FILE.
Mono needs stubs/ptyshim.so in LD_PRELOAD to open the link (see README, "Serial devices").
"""
import argparse
import os
import select
import signal
import sys
import tty


def main(argv):
    p = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    p.add_argument("link", help="the program's end, e.g. /dev/ttyUSB40 (must not exist)")
    p.add_argument("--reply", default="", help="text sent back after each command (default: none)")
    p.add_argument("--record", metavar="FILE", help="append every byte received to FILE")
    p.add_argument("--gap", type=float, default=0.01, help="seconds of silence that end a command")
    a = p.parse_args(argv)
    master, slave = os.openpty()
    tty.setraw(slave)
    # The slave stays open here too, so that the link survives the program closing its end.
    os.symlink(os.ttyname(slave), a.link)
    stop = []
    signal.signal(signal.SIGTERM, lambda *_: stop.append(1))
    signal.signal(signal.SIGINT, lambda *_: stop.append(1))
    record = open(a.record, "ab", buffering=0) if a.record else None
    sys.stderr.write("instrument.py: %s -> %s\n" % (a.link, os.ttyname(slave)))
    sys.stderr.flush()
    pending = False
    try:
        while not stop:
            try:
                ready = select.select([master], [], [], a.gap if pending else 0.2)[0]
            except InterruptedError:
                continue
            if ready:
                data = os.read(master, 4096)
                if record:
                    record.write(data)
                pending = True
            elif pending:
                pending = False
                if a.reply:
                    os.write(master, a.reply.encode("latin-1"))
    finally:
        if os.path.islink(a.link) and os.readlink(a.link) == os.ttyname(slave):
            os.unlink(a.link)
        if record:
            record.close()


if __name__ == "__main__":
    main(sys.argv[1:])
