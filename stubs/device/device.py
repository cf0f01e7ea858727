#!/usr/bin/env python3
"""Device stand-in: answers a packet handler over a pty as a device would (not a device rebuild).

Usage (from the folder the program opens ports in, e.g. src/bin/Debug/net48):
    socat pty,raw,echo=0,link=COM7 EXEC:"python3 device/device.py a5 state.txt"
then open "COM7" in Workbench (start it with LD_PRELOAD=$PWD/libptyshim.so, see ptyshim.c).
The first argument names the framing: module framing_<name>.py beside this file, class Framing.
Each request and reply is logged to stderr.

State file (written by the caller; '#' starts a comment; command and byte values in hex):
    product = 0029              identity/ping reply (the framing says how it is sent)
    reply 20 = 01 02 03 04      reply payload for command 0x20
    reply 34 02 = 00 01 02      reply for command 0x34 whose request payload starts with 02
                                (the longest matching leading bytes win)
    write 21 = 20               command 0x21 stores its payload as the new reply to 0x20
                                and is answered with the framing's write reply (empty payload)
    write B4 = B5 key 1:2       as above; payload bytes [1:2] of the write are the leading
                                request bytes of the read it answers
A framing may read command names and values its own way (parse_cmd, parse_value).
A request with no reply in the state gets no answer, as a real device would give none.
A frame that stops for BYTE_TIMEOUT seconds before it is complete is dropped, as a real device's
inter-byte timeout drops it, so that the next frame is answered.

This file is the shared core: state file, write/read pairing, reply lookup, skip to sync.
A framing is added as framing_<name>.py with `class Framing(device.Framing)` that overrides
read_frame and encode, and the hooks of the base class below where its requests need them.
"""
import importlib
import os
import select
import sys

BYTE_TIMEOUT = 0.2


class Framing:
    """Base class of a framing. A framing file defines `class Framing(device.Framing)`."""

    sync = 0xA5       # first byte of every frame; bytes before it are skipped
    ping_cmd = None   # command of the identity/ping request

    def read_frame(self, read):
        """Reads the rest of a frame after the sync byte with read(n) -> bytes.
        Returns (cmd, payload), or None when the frame is not valid (no answer)."""
        raise NotImplementedError

    def encode(self, cmd, payload):
        """Returns the whole reply frame for cmd and payload."""
        raise NotImplementedError

    def request_key(self, cmd, payload):
        """(command, payload) under which a request is looked up in the state, e.g. a method
        name and its parameters for a framing that carries named calls in one command."""
        return cmd, payload

    def reply_payload(self, cmd, payload, value):
        """The reply payload for the answer value found for a request (e.g. wrapped as a result)."""
        return value

    def ping_reply(self, product):
        """Answer to the ping request, from the state file's product text."""
        return b""

    def write_value(self, key, payload):
        """What a paired write stores as the new answer to its read."""
        return bytes(payload)

    def write_reply(self, key, payload):
        """Answer to a paired write."""
        return b""

    def handle(self, device, key, payload):
        """Hook for requests the state lookup cannot serve (e.g. transfers): an answer, or None
        to go on with the state file. device.replies and device.writes hold the state."""
        return None

    def parse_cmd(self, text):
        return int(text, 16)

    def parse_prefix(self, words):
        return bytes(int(w, 16) for w in words)

    def parse_value(self, text):
        return bytes.fromhex(text)

    def show(self, cmd, payload):
        return "%s [%s]" % (cmd if isinstance(cmd, str) else "%02X" % cmd, payload.hex(" "))


class Device:
    def __init__(self, framing, state_path):
        self.framing = framing
        self.product = None
        self.replies = {}   # (cmd, leading request bytes) -> reply payload
        self.writes = {}    # write cmd -> (read cmd, (start, end) of the key in the write payload)
        with open(state_path, encoding="utf-8") as f:
            for line in f:
                self.load_line(line.split("#", 1)[0].strip())

    def load_line(self, line):
        if not line:
            return
        left, _, value = line.partition("=")
        words, value = left.split(), value.strip()
        fr = self.framing
        if words[0] == "product":
            self.product = value
        elif words[0] == "reply":
            self.replies[(fr.parse_cmd(words[1]), fr.parse_prefix(words[2:]))] = fr.parse_value(value)
        elif words[0] == "write":
            vwords = value.split()
            key = (0, 0)
            if len(vwords) > 2 and vwords[1] == "key":
                start, end = vwords[2].split(":")
                key = (int(start), int(end))
            self.writes[fr.parse_cmd(words[1])] = (fr.parse_cmd(vwords[0]), key)
        else:
            raise ValueError("state file: unknown line: " + line)

    def answer(self, cmd, payload):
        """The reply payload for a request, or None for no answer."""
        fr = self.framing
        key, kpayload = fr.request_key(cmd, payload)
        if key == fr.ping_cmd and self.product is not None:
            value = fr.ping_reply(self.product)
        else:
            value = fr.handle(self, key, kpayload)
        if value is None and key in self.writes:
            read_key, (start, end) = self.writes[key]
            self.replies[(read_key, bytes(kpayload[start:end]))] = fr.write_value(key, kpayload)
            value = fr.write_reply(key, kpayload)
        if value is None:
            best = None
            for (c, prefix), stored in self.replies.items():
                if c == key and kpayload.startswith(prefix) and (best is None or len(prefix) > len(best[0])):
                    best = (prefix, stored)
            value = None if best is None else best[1]
        return None if value is None else fr.reply_payload(cmd, payload, value)

    def run(self, fd_in=0, fd_out=1):
        def read(n, timeout=BYTE_TIMEOUT):
            data = b""
            while len(data) < n:
                if timeout and not select.select([fd_in], [], [], timeout)[0]:
                    raise TimeoutError
                chunk = os.read(fd_in, n - len(data))
                if not chunk:
                    raise EOFError
                data += chunk
            return data

        fr = self.framing
        try:
            while True:
                if read(1, None)[0] != fr.sync:
                    continue
                try:
                    frame = fr.read_frame(read)
                except TimeoutError:
                    frame = None
                if frame is None:
                    log("bad frame")
                    continue
                cmd, payload = frame
                reply = self.answer(cmd, payload)
                log("-> " + fr.show(cmd, payload) + ("  <- no answer" if reply is None else "  <- " + fr.show(cmd, reply)))
                if reply is not None:
                    os.write(fd_out, fr.encode(cmd, reply))
        except EOFError:
            pass


def log(text):
    sys.stderr.write(text + "\n")
    sys.stderr.flush()


def main(argv):
    if len(argv) != 3:
        sys.exit("usage: device.py FRAMING STATEFILE")
    sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
    framing = importlib.import_module("framing_" + argv[1].lower()).Framing()
    Device(framing, argv[2]).run()


if __name__ == "__main__":
    main(sys.argv)
