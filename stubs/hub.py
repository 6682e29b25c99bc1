#!/usr/bin/env python3
"""Stand-in for the serial devices the programs talk to (a device is not rebuilt; this lets the code run).

It makes a pty pair, links the program's end as the given /dev/ttyUSB<n> (removed again on exit,
SIGTERM or SIGINT) and answers each command line (ended by LF, a CR before it dropped) from its
settings:
  --mode hub    the hub of 004 (Legend_Operator_Mode) and 003 (ICT_Config): replies end CR LF 0x04.
  --mode board  the board of ICT_Config's BoardCommands: replies end with --end (AppState.ReplyTerminator).
  --mode silent answers nothing.
--record FILE appends every byte received to FILE, in any mode (the serial printer stand-in).
It also ends when the process that started it ends.
Mono needs stubs/ptyshim.so in LD_PRELOAD to open the link (see README, "Serial devices").
"""
import argparse
import os
import re
import select
import signal
import sys
import termios
import tty

EOT = "\r\n\x04"
ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def default_hw():
    """A hardware text that 004's Global.CheckValidHub and 003's LACommands.GetLAtype both accept,
    read from 004's code: the prefix CheckValidHub tests with StartsWith, then "8"."""
    try:
        with open(os.path.join(ROOT, "004_LegendOperatorMode", "src", "Global.cs")) as f:
            return re.search(r'hwdesc\.StartsWith\("([^"]+)"', f.read()).group(1) + "8"
    except (OSError, AttributeError):
        return "HUB"


def pair(text, what):
    parts = text.split(":")
    if len(parts) != len(what):
        raise argparse.ArgumentTypeError("expected " + ":".join(what))
    return parts


def parse_args(argv):
    p = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    p.add_argument("link", help="the program's end, e.g. /dev/ttyUSB60 (must not exist)")
    p.add_argument("--mode", choices=("hub", "board", "silent"), default="hub")
    p.add_argument("--record", metavar="FILE", help="append every byte received to FILE")
    p.add_argument("--baud", type=int, default=0,
                   help="answer only while the program's end is set to this rate (default: any)")
    p.add_argument("--silent", action="append", default=[], metavar="CMD",
                   help="give no reply to CMD (a whole line, or its leading letters; '' is the bare CR LF)")
    p.add_argument("--error", action="append", default=[], metavar="CMD",
                   help="answer CMD with 'ERROR: <line>'")
    hub = p.add_argument_group("hub mode")
    hub.add_argument("--hw", default=None, help="GETHW text (default: one CheckValidHub accepts)")
    hub.add_argument("--serial", default="HUB0001", help="GETSERIAL text")
    hub.add_argument("--version", default="1.0", help="GETVERSION text")
    hub.add_argument("--ports", type=int, default=16, help="SETPORT<n> accepts 0..ports")
    hub.add_argument("--sat", action="append", metavar="PORT:FIBRES:SN",
                     type=lambda t: pair(t, ("PORT", "FIBRES", "SN")),
                     help="a satellite (repeatable; default 1:12:SAT0001 and 2:24:SAT0002)")
    hub.add_argument("--capture", choices=("pass", "fail", "error"), default="pass",
                     help="CAPTURETEST result (fail: the first satellite fails)")
    hub.add_argument("--detect-first", action="store_true",
                     help="CAPTURETEST, GETPORTDETAILS and PORTINFO answer DETECT NOT DONE until DETECT")
    board = p.add_argument_group("board mode")
    board.add_argument("--end", default="COM1", help="reply terminator (AppState.ReplyTerminator)")
    board.add_argument("--board-version", default="VERSION 2.5.4", help="reply to L,0,4")
    board.add_argument("--dut-serial", default="DUT0001", help="reply to L,0,0")
    board.add_argument("--entry", action="append", metavar="NUMBER:QUANTITY",
                       type=lambda t: pair(t, ("NUMBER", "QUANTITY")),
                       help="a line of the Y reply (repeatable; default 1:2 and 3:1)")
    a = p.parse_args(argv)
    if a.hw is None:
        a.hw = default_hw()
    if a.sat is None:
        a.sat = [["1", "12", "SAT0001"], ["2", "24", "SAT0002"]]
    if a.entry is None:
        a.entry = [["1", "2"], ["3", "1"]]
    return a


class Device:
    def __init__(self, a):
        self.a = a
        self.port = 0
        self.detected = not a.detect_first

    def answer(self, line):
        """The reply to one command line, or None for no reply."""
        a = self.a
        name = re.match(r"[A-Za-z]*", line).group(0).upper()
        if a.mode == "silent" or line in a.silent or (name and name in a.silent):
            return None
        end = a.end if a.mode == "board" else "\x04"
        if line in a.error or (name and name in a.error):
            return "ERROR: " + line + "\r\n" + end
        reply = self.board(line, name) if a.mode == "board" else self.hub(line, name)
        return "SYNTAX ERROR\r\n" + end if reply is None else reply

    def sats(self):
        return [s for s in self.a.sat if self.port == 0 or int(s[0]) == self.port]

    def hub(self, line, name):
        a = self.a
        arg = line[len(name):].strip()
        if arg and name not in ("SETPORT",):
            return None
        if name == "GETHW":
            return a.hw + EOT
        if name == "GETSERIAL":
            return a.serial + EOT
        if name == "GETVERSION":
            return a.version + EOT
        if name == "SETPORT":
            if not arg.isdigit() or int(arg) > a.ports:
                return "ERROR: BAD PORT " + arg + EOT
            self.port = int(arg)
            return "OK" + EOT
        if name == "DETECT":
            self.detected = True
            return "OK" + EOT
        if name in ("GETPORTDETAILS", "PORTINFO", "CAPTURETEST") and not self.detected:
            return "\r\nDETECT NOT DONE" + EOT
        if name == "GETPORTDETAILS":
            return "".join("%s %s %s\r\n" % tuple(s) for s in self.sats()) + "[END]" + EOT
        if name == "PORTINFO":
            return "".join("%s %s\r\n" % tuple(s[:2]) for s in self.sats()) + "[END]" + EOT
        if name == "CAPTURETEST":
            if a.capture == "error":
                return "ERROR: CAPTURE" + EOT
            lines = ["PORT %s SN %s FIBERS %s: %s" % (s[0], s[2], s[1], "FAIL" if a.capture == "fail" and i == 0 else "PASS")
                     for i, s in enumerate(self.sats())]
            return "\r\n".join(lines) + EOT
        return None

    def board(self, line, name):
        a = self.a
        end = a.end
        if line == "L,0,4":
            return a.board_version + "\r\n" + end
        if line == "L,0,0":
            return a.dut_serial + "\r\n" + end
        if line == "I" or re.fullmatch(r"D\d+,500", line):
            return "5," + end
        if line == "Y":
            return "".join("%s %s\r\n" % tuple(e) for e in a.entry) + "OK\r\n" + end
        return None


def serve(link, name, record, on_read, on_idle=None, idle=lambda: 0.2):
    """Makes a raw pty pair, links the program's end as `link` and serves it until SIGTERM, SIGINT or
    the end of the process that started it: on_read(master, slave, data) for each chunk received,
    on_idle(master) after idle() seconds of silence. Every byte received is appended to `record`."""
    master, slave = os.openpty()
    tty.setraw(slave)
    # The slave stays open here too, so that the link survives the program closing its end.
    try:
        os.symlink(os.ttyname(slave), link)
    except FileExistsError:
        sys.exit("%s: %s exists" % (name, link))
    stop = []
    signal.signal(signal.SIGTERM, lambda *_: stop.append(1))
    signal.signal(signal.SIGINT, lambda *_: stop.append(1))
    record = open(record, "ab", buffering=0) if record else None
    sys.stderr.write("%s: %s -> %s\n" % (name, link, os.ttyname(slave)))
    sys.stderr.flush()
    parent = os.getppid()
    try:
        while not stop and os.getppid() == parent:
            try:
                ready = select.select([master], [], [], idle())[0]
            except InterruptedError:
                continue
            if not ready:
                if on_idle:
                    on_idle(master)
                continue
            data = os.read(master, 4096)
            if record:
                record.write(data)
            on_read(master, slave, data)
    finally:
        if os.path.islink(link) and os.readlink(link) == os.ttyname(slave):
            os.unlink(link)
        if record:
            record.close()


def main(argv):
    a = parse_args(argv)
    dev = Device(a)
    want = getattr(termios, "B%d" % a.baud) if a.baud else None
    buf = [b""]

    def on_read(master, slave, data):
        if want is not None and termios.tcgetattr(slave)[5] != want:
            buf[0] = b""  # a wrong rate reads as noise: nothing understood
            return
        buf[0] += data
        while b"\n" in buf[0]:
            raw, buf[0] = buf[0].split(b"\n", 1)
            reply = dev.answer(raw.decode("latin-1").rstrip("\r"))
            if reply is not None:
                os.write(master, reply.encode("latin-1"))

    serve(a.link, "hub.py", a.record, on_read)


if __name__ == "__main__":
    main(sys.argv[1:])
