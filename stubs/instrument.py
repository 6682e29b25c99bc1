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
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from hub import serve


def main(argv):
    p = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    p.add_argument("link", help="the program's end, e.g. /dev/ttyUSB40 (must not exist)")
    p.add_argument("--reply", default="", help="text sent back after each command (default: none)")
    p.add_argument("--record", metavar="FILE", help="append every byte received to FILE")
    p.add_argument("--gap", type=float, default=0.01, help="seconds of silence that end a command")
    a = p.parse_args(argv)
    pending = [False]

    def on_read(master, slave, data):
        pending[0] = True

    def on_idle(master):
        if pending[0] and a.reply:
            os.write(master, a.reply.encode("latin-1"))
        pending[0] = False

    serve(a.link, "instrument.py", a.record, on_read, on_idle, lambda: a.gap if pending[0] else 0.2)


if __name__ == "__main__":
    main(sys.argv[1:])
