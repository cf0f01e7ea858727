"""Q04 Plus framing for the device stand-in (see device.py for the state file); not a device rebuild.

Frames: A5 CMD LEN payload CHK, LEN FF followed by a 16-bit length for longer payloads; CHK makes
CMD + length bytes + payload + CHK sum to zero (mod 256); a reply carries its request's command.
  102 JSON-RPC: answered by method name from the state file, e.g.
        reply readSerial = "1234"          (the value is the JSON result)
        write writeSerial = readSerial     (the write's params become the read's result)
      and wrapped as {"jsonrpc":"2.0","id":<request id>,"result":...}; a write is answered null.
      setLicence is always refused with a JSON-RPC error, whatever the state file says: the
      licence check stays in force and no stand-in passes it.
   96 bulk transfer of named resources: a read returns the stored file in segments, a write
      stores it. Seed one with  reply file:config.json = <hex bytes>  or  = @<path>.
   97/98/99/100 live IO: reads answer and writes store per-type point tables, seeded from
      reply 61 <type> = <bit bytes from point 0>  /  reply 63 <type> = <16-bit BE values>.
   17/18 reboot and load defaults: answered with one ACK byte.
Start: socat pty,raw,echo=0,link=COM7 EXEC:"python3 device/device.py q04plus state.txt"
"""
import json

import device

CMD_REBOOT, CMD_LOAD_DEFAULTS = 17, 18
METHOD_SET_LICENCE = "setLicence"
LICENCE_REFUSED = {"code": -32000, "message": "Licence refused by the device stand-in"}
CMD_BULK, CMD_READ_DIG, CMD_WRITE_DIG, CMD_READ_ANL, CMD_WRITE_ANL, CMD_JSON_RPC = 96, 97, 98, 99, 100, 102
ACK = 0x06
SEGMENT_SIZE = 244


def checksum(data):
    return -sum(data) & 0xFF


def word(b, i):
    return b[i] << 8 | b[i + 1]


def w16(v):
    return bytes([v >> 8 & 0xFF, v & 0xFF])


class Framing(device.Framing):
    sync = 0xA5

    def __init__(self):
        self.io = {}         # (digital?, type) -> {point: value}
        self.transfers = {}  # resource id -> [name, bytearray]

    def read_frame(self, read):
        cmd, length = read(2)
        head = [cmd, length]
        if length == 0xFF:
            ext = read(2)
            head += ext
            length = word(ext, 0)
        payload = read(length)
        if (sum(head) + sum(payload) + read(1)[0]) & 0xFF:
            return None
        return cmd, payload

    def encode(self, cmd, payload):
        n = len(payload)
        body = bytes([cmd, n]) if n < 0xFF else bytes([cmd, 0xFF]) + w16(n)
        body += bytes(payload)
        return bytes([self.sync]) + body + bytes([checksum(body)])

    # --- JSON-RPC: the method name is the key, the params (JSON text) the payload
    def request_key(self, cmd, payload):
        if cmd != CMD_JSON_RPC:
            return cmd, payload
        req = json.loads(bytes(payload).decode("ascii"))
        return req["method"], json.dumps(req.get("params")).encode("ascii")

    def write_value(self, key, payload):
        if not isinstance(key, str):
            return bytes(payload)
        params = json.loads(bytes(payload).decode("ascii"))
        return json.dumps(params[0] if isinstance(params, list) and len(params) == 1 else params)

    def write_reply(self, key, payload):
        return "null" if isinstance(key, str) else b""

    def reply_payload(self, cmd, payload, value):
        if cmd != CMD_JSON_RPC:
            return bytes.fromhex(value) if isinstance(value, str) else value
        req = json.loads(bytes(payload).decode("ascii"))
        if value is LICENCE_REFUSED:
            return json.dumps({"jsonrpc": "2.0", "id": req.get("id"), "error": value}).encode("ascii")
        result = value.decode("ascii") if isinstance(value, bytes) else value
        return ('{"jsonrpc":"2.0","id":%s,"result":%s}' % (json.dumps(req.get("id")), result)).encode("ascii")

    def parse_cmd(self, text):
        if text.startswith("file:"):
            return text
        try:
            return int(text, 16)
        except ValueError:
            return text  # a JSON-RPC method name

    def parse_value(self, text):
        return text  # hex bytes or JSON text, told apart by the command in reply_payload

    def show(self, cmd, payload):
        if cmd == CMD_JSON_RPC:
            return "66 " + bytes(payload).decode("ascii", "replace")
        return device.Framing.show(self, cmd, payload)

    # --- requests the state lookup cannot serve
    def handle(self, dev, key, p):
        if key == METHOD_SET_LICENCE:
            return LICENCE_REFUSED  # before the state file: nothing is stored
        if key in (CMD_REBOOT, CMD_LOAD_DEFAULTS):
            return bytes([ACK])
        if key == CMD_BULK:
            return self.bulk(dev, bytes(p))
        if key in (CMD_READ_DIG, CMD_WRITE_DIG, CMD_READ_ANL, CMD_WRITE_ANL):
            return self.live_io(dev, key, bytes(p))
        return None

    def file(self, dev, name):
        value = dev.replies.get(("file:" + name, b""))
        if value is None:
            return None
        if isinstance(value, str):
            if value.startswith("@"):
                with open(value[1:], "rb") as f:
                    return f.read()
            return bytes.fromhex(value)
        return value

    def bulk(self, dev, p):
        sub = p[0]
        if sub in (1, 4):  # read start / write start
            end = p.index(0, 1)
            name = p[1:end].decode("ascii")
            rid = len(self.transfers) + 1
            if sub == 4:
                self.transfers[rid] = [name, bytearray()]
                return bytes([4, 0]) + w16(rid) + w16(SEGMENT_SIZE)
            data = self.file(dev, name)
            if data is None:
                return bytes([1, 2])  # file does not exist
            self.transfers[rid] = [name, data]
            segments = (len(data) + SEGMENT_SIZE - 1) // SEGMENT_SIZE
            return bytes([1, 0]) + w16(rid) + len(data).to_bytes(4, "big") + w16(SEGMENT_SIZE) + w16(segments)
        rid = word(p, 1)
        if rid not in self.transfers:
            return bytes([sub, 3])
        name, data = self.transfers[rid]
        if sub == 2:  # read segment
            seg = word(p, 3)
            chunk = data[seg * SEGMENT_SIZE:(seg + 1) * SEGMENT_SIZE]
            return bytes([2, 0]) + w16(rid) + w16(seg) + w16(len(chunk)) + chunk
        if sub == 5:  # write segment
            seg, size = word(p, 3), word(p, 5)
            data[seg * SEGMENT_SIZE:seg * SEGMENT_SIZE + size] = p[7:7 + size]
            return bytes([5, 0]) + w16(rid) + w16(seg)
        del self.transfers[rid]
        if sub == 6:  # write stop: the file is kept
            dev.replies[("file:" + name, b"")] = bytes(data)
        return bytes([sub, 0]) + w16(rid)

    def table(self, dev, digital, kind):
        t = self.io.get((digital, kind))
        if t is None:
            t = self.io[(digital, kind)] = {}
            seed = dev.replies.get((CMD_READ_DIG if digital else CMD_READ_ANL, bytes([kind])))
            if seed is not None:
                seed = bytes.fromhex(seed)
                if digital:
                    for i in range(len(seed) * 8):
                        t[i] = seed[i // 8] >> (i % 8) & 1
                else:
                    for i in range(len(seed) // 2):
                        t[i] = word(seed, 2 * i)
        return t

    def live_io(self, dev, cmd, p):
        kind, start, qty = p[0], word(p, 1), word(p, 3)
        digital = cmd in (CMD_READ_DIG, CMD_WRITE_DIG)
        t = self.table(dev, digital, kind)
        if cmd == CMD_READ_ANL:
            return b"".join(w16(t.get(start + i, 0)) for i in range(qty))
        if cmd == CMD_WRITE_ANL:
            for i in range(qty):
                t[start + i] = word(p, 5 + 2 * i)
            return bytes([0])
        offset = start % 8
        if cmd == CMD_READ_DIG:
            out = bytearray((offset + qty + 7) // 8)
            for i in range(qty):
                if t.get(start + i, 0):
                    out[(offset + i) // 8] |= 1 << ((offset + i) % 8)
            return bytes(out)
        for i in range(qty):
            t[start + i] = p[5 + i // 8] >> (i % 8) & 1
        return bytes([0])
