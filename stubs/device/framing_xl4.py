"""Framing `A5 LEN_HI LEN_LO CMD payload CHK` of the XL4 RTU for the device stand-in (see
device.py for the state file).

115200 baud (the baud rate means nothing on a pty). LEN is 16-bit big-endian and counts the
payload plus one; CHK makes LEN_HI + LEN_LO + CMD + payload + CHK sum to zero (mod 256); a reply
echoes the command. Ping 0x00 is answered with an empty payload (state file: `product = 0`).
The IPB module write (0x23) has another layout than its read (0x22): it is turned into the read
layout here, keeping the master module's own entry from the state.
Start: socat pty,raw,echo=0,link=COM7 EXEC:"python3 device/device.py xl4 state.txt"
"""
import device

IPB_WRITE = 0x23
IPB_READ = 0x22
IPB_ENTRY = 11
IPB_ENTRIES = 21


def checksum(data):
    return -sum(data) & 0xFF


class Framing(device.Framing):
    sync = 0xA5
    ping_cmd = 0x00

    def read_frame(self, read):
        len_hi, len_lo, cmd = read(3)
        length = len_hi * 256 + len_lo
        if length < 1:
            return None
        payload = read(length - 1)
        chk = read(1)[0]
        if (len_hi + len_lo + cmd + sum(payload) + chk) & 0xFF:
            return None
        return cmd, payload

    def encode(self, cmd, payload):
        length = len(payload) + 1
        body = bytes([length >> 8 & 0xFF, length & 0xFF, cmd]) + bytes(payload)
        return bytes([self.sync]) + body + bytes([checksum(body)])

    def handle(self, dev, cmd, payload):
        if cmd != IPB_WRITE or len(payload) < 7:
            return None
        # Write: baud, timeout, retries, master NDI, NDO, NAI, NAO, then modules 1.. (11 bytes
        # each). Read: baud, timeout, retries, one spare byte, then 21 entries, master first.
        old = dev.replies.get((IPB_READ, b""), b"")
        master = bytearray(old[4:4 + IPB_ENTRY].ljust(IPB_ENTRY, b"\0"))
        master[5], master[6], master[9], master[10] = payload[3:7]
        table = (bytes(master) + bytes(payload[7:])).ljust(IPB_ENTRY * IPB_ENTRIES, b"\xff")
        dev.replies[(IPB_READ, b"")] = bytes(payload[0:3]) + old[3:4].ljust(1, b"\0") + table
        return b""
