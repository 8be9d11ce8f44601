#!/usr/bin/env python3
"""SQL Server stand-in for the portal's workspace database. It is not SQL Server.

A small TDS 7.4 endpoint, written from the TDS specification and from what the kernel sends
through System.Data.SqlClient: it answers PRELOGIN without encryption, accepts any LOGIN7, and
runs what it is sent on SQLite: SQL batches, RPC calls to sp_executesql and sp_fkeys, and the
stored procedures that the schema file declares as
    CREATE PROCEDURE name @param type, ... AS <statements>
The few T-SQL forms the callers send that SQLite lacks are mapped to their SQLite equal.

    python3 stubs/sqlserver_standin.py [--port 1433] [--schema db/schema.sql]
                                       [--seed db/seed.sql] [--port-file FILE]

It listens on 127.0.0.1 only and stops on SIGTERM or SIGINT. The database lives in memory;
schema and seed are applied at start.
"""
import argparse
import re
import signal
import socketserver
import sqlite3
import struct
import sys
import threading

BATCH, RPC, TABULAR, ATTENTION, LOGIN7, PRELOGIN = 0x01, 0x03, 0x04, 0x06, 0x10, 0x12
DONE_MORE, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x01, 0x02, 0x10, 0x20
DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
PACKET_SIZE = 4096
# LCID 1033, case-insensitive, sort id 52 (Latin1 general, code page 1252)
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
PROC_IDS = {10: "sp_executesql"}


# ---------------------------------------------------------------- wire helpers
def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


def done(status=0, count=0, kind=DONE):
    return struct.pack("<BHHQ", kind, status, 0, count)


def error(message, number=50000, severity=16):
    body = struct.pack("<iBB", number, 1, severity) + us_varchar(message[:4000])
    body += b_varchar("standin") + b_varchar("") + struct.pack("<i", 1)
    return token(0xAA, body)


def plp(raw):
    return struct.pack("<QI", len(raw), len(raw)) + raw + struct.pack("<I", 0) if raw else struct.pack("<QI", 0, 0)


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        if len(chunk) != n:
            raise ValueError("truncated message")
        self.pos += n
        return chunk

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def skip_all_headers(self):
        self.take(self.unpack("<I") - 4)


# ---------------------------------------------------------------- parameters
CHARS = {0xE7: "utf-16-le", 0xA7: "cp1252"}


def read_plp(r):
    if r.unpack("<Q") == 0xFFFFFFFFFFFFFFFF:
        return None
    raw = b""
    while True:
        n = r.unpack("<I")
        if n == 0:
            return raw
        raw += r.take(n)


def read_value(r):
    """One TYPE_INFO and its value, as SqlClient writes an RPC parameter."""
    kind = r.unpack("<B")
    if kind in (0x26, 0x68):                            # INTN, BITN
        r.take(1)
        raw = r.take(r.unpack("<B"))
        if not raw:
            return None
        return int.from_bytes(raw, "little", signed=kind == 0x26)
    if kind in CHARS:                                   # NVARCHAR, VARCHAR
        maxlen = r.unpack("<H")
        r.take(5)
        if maxlen == 0xFFFF:
            raw = read_plp(r)
        else:
            n = r.unpack("<H")
            raw = None if n == 0xFFFF else r.take(n)
        return None if raw is None else raw.decode(CHARS[kind])
    raise ValueError("parameter type 0x%02X is not supported by the stand-in" % kind)


def parse_rpc(data):
    r = Reader(data)
    r.skip_all_headers()
    n = r.unpack("<H")
    name = PROC_IDS.get(r.unpack("<H"), "") if n == 0xFFFF else r.take(2 * n).decode("utf-16-le")
    r.take(2)                                           # option flags
    params = []
    while r.pos < len(data) and data[r.pos] not in (0x80, 0xFF):
        pname = r.take(2 * r.unpack("<B")).decode("utf-16-le")
        r.take(1)                                       # status flags
        params.append((pname.lstrip("@"), read_value(r)))
    return name.split(".")[-1].strip("[]"), params


# ---------------------------------------------------------------- result sets
def column_type(values):
    present = [v for v in values if v is not None]
    if present and all(isinstance(v, bool) for v in present):
        return "bit"
    if present and all(isinstance(v, int) for v in present):
        return "int"
    return "nvarchar(max)" if any(len(str(v)) > 4000 for v in present) else "nvarchar"


TYPE_INFO = {
    "bit": b"\x68\x01", "int": b"\x26\x04", "nvarchar": b"\xE7\x40\x1F" + COLLATION,
    "nvarchar(max)": b"\xE7\xFF\xFF" + COLLATION,
}


def encode_value(kind, value):
    if value is None:
        if kind == "nvarchar(max)":
            return struct.pack("<Q", 0xFFFFFFFFFFFFFFFF)
        return b"\xFF\xFF" if kind == "nvarchar" else b"\x00"
    if kind == "bit":
        return b"\x01" + bytes([1 if value else 0])
    if kind == "int":
        return b"\x04" + struct.pack("<i", value)
    raw = str(value).encode("utf-16-le")
    return plp(raw) if kind == "nvarchar(max)" else struct.pack("<H", len(raw)) + raw


def result_set(names, rows):
    kinds = [column_type([row[i] for row in rows]) for i in range(len(names))]
    out = b"\x81" + struct.pack("<H", len(names))
    for name, kind in zip(names, kinds):
        out += struct.pack("<IH", 0, 0x0001) + TYPE_INFO[kind] + b_varchar(name or "")
    for row in rows:
        out += b"\xD1" + b"".join(encode_value(k, v) for k, v in zip(kinds, row))
    return out


# ---------------------------------------------------------------- SQL
def to_sqlite(sql):
    """Maps the T-SQL forms the callers and the schema use that SQLite lacks."""
    sql = re.sub(r"(?<![;\s])(\s+)SELECT\s+(@@IDENTITY|SCOPE_IDENTITY\s*\(\s*\))", r";\1SELECT \2", sql, flags=re.I)
    sql = re.sub(r"@@IDENTITY|SCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", sql, flags=re.I)
    # AUTOINCREMENT: like SQL Server, SQLite then never hands out an identity value twice.
    return re.sub(r"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT",
                  sql, flags=re.I)


def split_statements(sql):
    statements, current = [], ""
    for piece in sql.split(";"):
        current += piece + ";"
        if sqlite3.complete_statement(current):
            if current.strip(" \t\r\n;"):
                statements.append(current)
            current = ""
    if current.strip(" \t\r\n;"):
        statements.append(current)
    return statements


def fk_rule(action):
    """sp_fkeys' UPDATE_RULE and DELETE_RULE: 0 cascade, 1 no action."""
    return 0 if action == "CASCADE" else 1


class Database:
    def __init__(self, schema, seed):
        sqlite3.register_converter("bit", lambda raw: bool(int(raw)))
        self.conn = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None,
                                    detect_types=sqlite3.PARSE_DECLTYPES)
        self.conn.execute("PRAGMA foreign_keys = ON")
        self.lock = threading.Lock()
        self.procedures = {}
        for batch in self.batches(schema):
            found = re.match(r"\s*CREATE\s+PROCEDURE\s+\[?(\w+)\]?(.*?)\bAS\b(.*)$", batch, re.I | re.S)
            if found:
                params = re.findall(r"@(\w+)", found.group(2))
                self.procedures[found.group(1).lower()] = (params, to_sqlite(found.group(3)))
            else:
                self.conn.executescript(to_sqlite(batch))
        for batch in self.batches(seed):
            self.conn.executescript(to_sqlite(batch))

    @staticmethod
    def batches(path):
        if not path:
            return []
        with open(path, encoding="utf-8") as f:
            return [b for b in re.split(r"^\s*GO\s*$", f.read(), flags=re.M | re.I) if b.strip()]

    def run(self, sql, params, kind=DONE):
        """Runs the statements in order; each gives a result set or a row count."""
        out = b""
        statements = split_statements(to_sqlite(sql))
        with self.lock:
            for i, statement in enumerate(statements):
                more = DONE_MORE if i < len(statements) - 1 or kind != DONE else 0
                try:
                    cursor = self.conn.execute(statement, params)
                    if cursor.description:
                        rows = cursor.fetchall()
                        out += result_set([d[0] for d in cursor.description], rows)
                        out += done(DONE_COUNT | more, len(rows), kind)
                    else:
                        out += done(DONE_COUNT | more, max(cursor.rowcount, 0), kind)
                except (sqlite3.Error, ValueError, OverflowError) as e:
                    return out + error(str(e)) + done(DONE_ERROR, 0, kind), False
        return out, True

    def batch(self, sql):
        return self.run(sql, {})[0] or done()

    def rpc(self, name, params):
        lname = name.lower()
        if lname == "sp_executesql":
            out, ok = self.run(params[0][1], dict(params[2:]), DONEINPROC)
        elif lname == "sp_fkeys":
            out, ok = self.fkeys(dict(params)), True
        elif lname in self.procedures:
            declared, body = self.procedures[lname]
            values = dict.fromkeys(declared)
            values.update(params)
            out, ok = self.run(body, values, DONEINPROC)
        else:
            return error("Could not find stored procedure '%s'." % name, 2812) + done(DONE_ERROR, 0, DONEPROC)
        status = struct.pack("<Bi", 0x79, 0 if ok else -6)
        return out + status + done(0 if ok else DONE_ERROR, 0, DONEPROC)

    def fkeys(self, params):
        """sp_fkeys from SQLite's foreign-key lists, in sp_fkeys' column order."""
        names = ["PKTABLE_QUALIFIER", "PKTABLE_OWNER", "PKTABLE_NAME", "PKCOLUMN_NAME",
                 "FKTABLE_QUALIFIER", "FKTABLE_OWNER", "FKTABLE_NAME", "FKCOLUMN_NAME",
                 "KEY_SEQ", "UPDATE_RULE", "DELETE_RULE", "FK_NAME", "PK_NAME", "DEFERRABILITY"]
        pk_filter = (params.get("pktable_name") or "").lower()
        fk_filter = (params.get("fktable_name") or "").lower()
        rows = []
        with self.lock:
            tables = [t for (t,) in self.conn.execute("SELECT name FROM sqlite_master WHERE type = 'table'")]
            for fk_table in tables:
                if fk_filter and fk_table.lower() != fk_filter:
                    continue
                for key in self.conn.execute("PRAGMA foreign_key_list([%s])" % fk_table).fetchall():
                    key_id, seq, pk_table, fk_column, pk_column, on_update, on_delete = key[:7]
                    if pk_filter and pk_table.lower() != pk_filter:
                        continue
                    if pk_column is None:
                        pk_column = [c[1] for c in self.conn.execute("PRAGMA table_info([%s])" % pk_table) if c[5]][seq]
                    rows.append(("main", "dbo", pk_table, pk_column, "main", "dbo", fk_table, fk_column, seq + 1,
                                 fk_rule(on_update), fk_rule(on_delete), "FK_%s_%s_%d" % (fk_table, pk_table, key_id),
                                 "PK_%s" % pk_table, 7))
        return result_set(names, rows) + done(DONE_COUNT | DONE_MORE, len(rows), DONEINPROC)


# ---------------------------------------------------------------- sessions
def prelogin_response():
    options = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (3, b""), (4, b"\x00")]
    head, body, offset = b"", b"", len(options) * 5 + 1
    for kind, value in options:
        head += struct.pack(">BHH", kind, offset + len(body), len(value))
        body += value
    return head + b"\xFF" + body


def envchange(kind, new, old):
    if isinstance(new, bytes):
        return token(0xE3, bytes([kind, len(new)]) + new + bytes([len(old)]) + old)
    return token(0xE3, bytes([kind]) + b_varchar(new) + b_varchar(old))


def login_response(login):
    """Names the database that LOGIN7 asks for (ibDatabase, cchDatabase at offset 68), else master."""
    offset, length = struct.unpack("<HH", login[68:72])
    database = login[offset:offset + 2 * length].decode("utf-16-le") or "master"
    ack = token(0xAD, b"\x01" + bytes([0x74, 0, 0, 4]) + b_varchar("SQL Server stand-in") + bytes([15, 0, 7, 208]))
    return (envchange(1, database, "master") + envchange(7, COLLATION, b"") + envchange(2, "us_english", "")
            + envchange(4, str(PACKET_SIZE), str(PACKET_SIZE)) + ack + done())


class Session(socketserver.BaseRequestHandler):
    def receive(self):
        kind, data = None, b""
        while True:
            header = self.exact(8)
            if header is None:
                return None, None
            kind, status, length = header[0], header[1], struct.unpack(">H", header[2:4])[0]
            body = self.exact(length - 8)
            if body is None:
                return None, None
            data += body
            if status & 0x01:
                return kind, data

    def exact(self, n):
        data = b""
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, payload):
        size = PACKET_SIZE - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for n, chunk in enumerate(chunks):
            status = 0x01 if n == len(chunks) - 1 else 0x00
            self.request.sendall(struct.pack(">BBHHBB", TABULAR, status, len(chunk) + 8, 0, (n + 1) % 256, 0) + chunk)

    def handle(self):
        db = self.server.database
        while True:
            kind, data = self.receive()
            if kind is None:
                return
            try:
                if kind == PRELOGIN:
                    self.send(prelogin_response())
                elif kind == LOGIN7:
                    self.send(login_response(data))
                elif kind == BATCH:
                    r = Reader(data)
                    r.skip_all_headers()
                    self.send(db.batch(data[r.pos:].decode("utf-16-le")))
                elif kind == RPC:
                    self.send(db.rpc(*parse_rpc(data)))
                elif kind == ATTENTION:
                    self.send(done(DONE_ATTN))
                else:
                    self.send(error("packet type 0x%02X is not supported by the stand-in" % kind) + done(DONE_ERROR))
            except ValueError as e:
                self.send(error(str(e)) + done(DONE_ERROR))


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    parser = argparse.ArgumentParser(description="SQL Server stand-in (TDS on SQLite)")
    parser.add_argument("--port", type=int, default=1433, help="0 picks a free port")
    parser.add_argument("--schema")
    parser.add_argument("--seed")
    parser.add_argument("--port-file", help="written with the port once the stand-in listens")
    args = parser.parse_args()

    server = Server(("127.0.0.1", args.port), Session)
    server.database = Database(args.schema, args.seed)
    port = server.server_address[1]
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    if args.port_file:
        with open(args.port_file, "w") as f:
            f.write(str(port))
    print("SQL Server stand-in listening on 127.0.0.1:%d" % port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
