"""Stand-in for the update server, on the address of update_url in UPDATE_MDB (127.0.0.1 here).
POST /check.php answers a line "version,URL" for each file under UPDATE_FOLDER, URL being
update_url + "/update/" + the file's path there, and the version the file's last write time, so
that a changed file is a new version; GET /update/<path> returns the file.
Usage: python3 update_server.py UPDATE_FOLDER UPDATE_MDB"""
import os
import sqlite3
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import unquote, urlsplit

root, mdb = sys.argv[1], sys.argv[2]
base = sqlite3.connect(mdb).execute("SELECT value FROM m_config WHERE id = 'update_url'").fetchone()[0]


class Handler(BaseHTTPRequestHandler):
    def answer(self, body):
        self.send_response(200 if body is not None else 404)
        self.send_header("Content-Length", str(len(body or b"")))
        self.end_headers()
        self.wfile.write(body or b"")

    def do_POST(self):
        lines = ""
        for folder, _, names in os.walk(root):
            for name in sorted(names):
                path = os.path.join(folder, name)
                lines += "%d,%s/update/%s\n" % (os.stat(path).st_mtime_ns, base, os.path.relpath(path, root))
        self.answer(lines.encode() if self.path == "/check.php" else None)

    def do_GET(self):
        path = os.path.join(root, unquote(self.path).partition("/update/")[2])
        self.answer(open(path, "rb").read() if self.path.startswith("/update/") and os.path.isfile(path) else None)


url = urlsplit(base)
HTTPServer((url.hostname, url.port), Handler).serve_forever()
