"""Framing `A5 CMD LEN payload CHK` for the device stand-in (see device.py for the state file).

Used by Q48CDL, Q48MPM, QDR, RA2, RA2 V3, SMS Lite, SAC, SAC Q50, the data logger and the
wireless P2P radios (57600 baud; the baud rate means nothing on a pty). LEN counts the payload
bytes; CHK makes CMD + LEN + payload + CHK sum to zero (mod 256); a reply echoes the command.
Ping 0x10 is answered with the 2-byte product id (state file: `product = 0029`).
Start: socat pty,raw,echo=0,link=COM7 EXEC:"python3 device/device.py a5 state.txt"
"""
import device


def checksum(data):
    return -sum(data) & 0xFF


class Framing(device.Framing):
    sync = 0xA5
    ping_cmd = 0x10

    def read_frame(self, read):
        cmd, length = read(2)
        payload = read(length)
        chk = read(1)[0]
        if (cmd + length + sum(payload) + chk) & 0xFF:
            return None
        return cmd, payload

    def encode(self, cmd, payload):
        body = bytes([cmd, len(payload)]) + bytes(payload)
        return bytes([self.sync]) + body + bytes([checksum(body)])

    def ping_reply(self, product):
        pid = int(product, 16)
        return bytes([pid >> 8 & 0xFF, pid & 0xFF])
