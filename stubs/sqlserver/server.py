# A plain stand-in for SQL Server, for tests and local runs; not SQL Server.
# It listens on 127.0.0.1:1433 and speaks the part of TDS 7.4 that System.Data.SqlClient (managed SNI, no TLS)
# uses for a login and plain SQL batches: PRELOGIN (encryption not supported), LOGIN7, SQL batch. Each batch runs
# for real in an SQLite database per catalog, made fresh at start from <catalog>.sql beside this file. GETDATE() is
# given to SQLite as a function; SQLite keeps datetimes as ISO text ("YYYY-MM-DD HH:MM:SS.fff"), and such a column
# goes back as datetime. Other values go back as int, float, nvarchar or varbinary(max). Seeding is plain SQL
# in SQLite's own dialect (X'..' for binary). No RPC, no transactions, no TLS.
import datetime
import glob
import os
import re
import socketserver
import sqlite3
import struct
import threading

HERE = os.path.dirname(os.path.abspath(__file__))
ISO = re.compile(r"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\Z")
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS
catalogs = {}


def getdate():
    return datetime.datetime.now().strftime("%Y-%m-%d %H:%M:%S.%f")[:-3]


def open_catalogs():
    for path in glob.glob(os.path.join(HERE, "*.sql")):
        db = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None)
        db.create_function("GETDATE", 0, getdate)
        with open(path, encoding="utf-8") as f:
            db.executescript(f.read())
        catalogs[os.path.basename(path)[:-4].lower()] = (db, threading.Lock())


def b_varchar(s):
    return bytes([len(s)]) + s.encode("utf-16-le")


def us_varchar(s):
    return struct.pack("<H", len(s)) + s.encode("utf-16-le")


def done(status=0, count=0, cmd=0xC1):
    return b"\xfd" + struct.pack("<HHQ", status, cmd, count)


def error(msg):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(msg) + b_varchar("stub") + b_varchar("") + struct.pack("<i", 1)
    return b"\xaa" + struct.pack("<H", len(body)) + body + done(0x02)


def column_type(values):
    sample = [v for v in values if v is not None]
    if sample and all(isinstance(v, int) for v in sample):
        return "int"
    if sample and all(isinstance(v, (int, float)) for v in sample):
        return "float"
    if sample and all(isinstance(v, bytes) for v in sample):
        return "varbinary"
    if sample and all(isinstance(v, str) and ISO.match(v) for v in sample):
        return "datetime"
    return "nvarchar"


TYPE_INFO = {
    "int": b"\x26\x04", "float": b"\x6d\x08", "datetime": b"\x6f\x08",
    "nvarchar": b"\xe7" + struct.pack("<H", 8000) + COLLATION, "varbinary": b"\xa5\xff\xff",
}


def value(kind, v):
    if kind in ("int", "float", "datetime") and v is None:
        return b"\x00"
    if kind == "int":
        return b"\x04" + struct.pack("<i", v)
    if kind == "float":
        return b"\x08" + struct.pack("<d", v)
    if kind == "datetime":
        t = datetime.datetime.strptime(v, "%Y-%m-%d %H:%M:%S.%f")
        days = (t - datetime.datetime(1900, 1, 1)).days
        secs = t.hour * 3600 + t.minute * 60 + t.second + t.microsecond / 1e6
        return b"\x08" + struct.pack("<iI", days, round(secs * 300))
    if kind == "varbinary":
        if v is None:
            return b"\xff" * 8
        return struct.pack("<QI", len(v), len(v)) + v + b"\x00\x00\x00\x00" if v else b"\x00" * 12
    if v is None:
        return b"\xff\xff"
    data = str(v).encode("utf-16-le")
    return struct.pack("<H", len(data)) + data


def run_batch(catalog, sql):
    if catalog not in catalogs:
        return error("Cannot open database \"%s\"." % catalog)
    db, lock = catalogs[catalog]
    try:
        with lock:
            cur = db.execute(sql)
            rows = cur.fetchall()
            if cur.description is None:
                return done(0x10, max(cur.rowcount, 0), 0xC3)
    except sqlite3.Error as e:
        return error(str(e))
    kinds = [column_type([r[i] for r in rows]) for i in range(len(cur.description))]
    out = bytearray(b"\x81" + struct.pack("<H", len(kinds)))
    for kind, desc in zip(kinds, cur.description):
        out += struct.pack("<IH", 0, 0x0001) + TYPE_INFO[kind] + b_varchar(desc[0])
    for r in rows:
        out += b"\xd1" + b"".join(value(k, v) for k, v in zip(kinds, r))
    return bytes(out) + done(0x10, len(rows))


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        data, kind = b"", None
        while True:
            head = self.read(8)
            if not head:
                return None, None
            kind, status, length = head[0], head[1], struct.unpack(">H", head[2:4])[0]
            data += self.read(length - 8)
            if status & 0x01:
                return kind, data

    def read(self, n):
        buf = b""
        while len(buf) < n:
            part = self.request.recv(n - len(buf))
            if not part:
                return b""
            buf += part
        return buf

    def send(self, payload, size=4096):
        chunks = [payload[i:i + size - 8] for i in range(0, len(payload), size - 8)] or [b""]
        for i, chunk in enumerate(chunks):
            last = 0x01 if i == len(chunks) - 1 else 0x00
            self.request.sendall(struct.pack(">BBHHBB", 0x04, last, len(chunk) + 8, 0, i + 1 & 0xFF, 0) + chunk)

    def handle(self):
        catalog, size = "", 4096
        while True:
            kind, data = self.read_message()
            if kind is None:
                return
            if kind == 0x12:  # PRELOGIN
                opts = [(0x00, b"\x0f\x00\x07\xd0\x00\x00"), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
                offset, head, body = 5 * len(opts) + 1, b"", b""
                for token, payload in opts:
                    head += struct.pack(">BHH", token, offset + len(body), len(payload))
                    body += payload
                self.send(head + b"\xff" + body)
            elif kind == 0x10:  # LOGIN7
                size = struct.unpack_from("<I", data, 8)[0] or 4096
                ib, cch = struct.unpack_from("<HH", data, 68)
                catalog = data[ib:ib + 2 * cch].decode("utf-16-le").lower()
                if catalog not in catalogs:
                    self.send(error("Cannot open database \"%s\" requested by the login." % catalog))
                    return
                env = b"\x01" + b_varchar(catalog) + b_varchar("")
                coll = b"\x07\x05" + COLLATION + b"\x00"
                ack = b"\x01\x74\x00\x00\x04" + b_varchar("Microsoft SQL Server") + b"\x0f\x00\x07\xd0"
                self.send(b"\xe3" + struct.pack("<H", len(env)) + env + b"\xe3" + struct.pack("<H", len(coll)) + coll
                          + b"\xad" + struct.pack("<H", len(ack)) + ack + done(), size)
            elif kind == 0x01:  # SQL batch: ALL_HEADERS, then the text
                headers = struct.unpack_from("<I", data, 0)[0]
                self.send(run_batch(catalog, data[headers:].decode("utf-16-le")), size)
            else:
                self.send(error("This stand-in runs plain SQL batches only."), size)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    open_catalogs()
    Server(("127.0.0.1", 1433), Handler).serve_forever()
