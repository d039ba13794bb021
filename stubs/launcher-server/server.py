#!/usr/bin/env python3
"""Stand-in for the launcher server and for the host of the Chrome framework zip.

Usage: server.py PORT FOLDER [CERT KEY]. Listens on 127.0.0.1:PORT and serves FOLDER, whatever path prefix comes first:
  .../appman?app=NAME        (GET, HEAD, POST) a manifest of the files in FOLDER/NAME/
  .../appdl/FILE?app=NAME    the bytes of FOLDER/NAME/FILE
  .../updoxapi/Core.Ping     (POST) success
  /chrome-win32.zip          on any host, also as an absolute-URI proxy request: a zip of FOLDER/chrome-win32/
Anything else answers 404. With CERT and KEY (PEM files, see make-tls), a CONNECT, which a client sends to its
proxy for an https URL, is answered with TLS under that certificate and the request inside it as above.
"""
import email.utils
import io
import os
import ssl
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.answer(send_body=True)

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.request = self.server.tls.wrap_socket(self.connection, server_side=True)
        self.setup()
        self.handle()

    def do_HEAD(self):
        self.answer(send_body=False)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        self.answer(send_body=True)

    def answer(self, send_body):
        url = urlsplit(self.path)
        app = parse_qs(url.query).get("app", [""])[0]
        app_dir = os.path.join(self.server.folder, os.path.basename(app))
        app_file = os.path.join(app_dir, os.path.basename(url.path))
        if url.path.endswith("/appman") and app and os.path.isdir(app_dir):
            self.send(manifest(app_dir).encode("utf-8"), "text/plain", send_body)
        elif "/appdl/" in url.path and app and os.path.isfile(app_file):
            with open(app_file, "rb") as f:
                self.send(f.read(), "application/octet-stream", send_body)
        elif url.path.endswith("/updoxapi/Core.Ping") and self.command == "POST":
            self.send(b"OK", "text/plain", send_body)
        elif url.path == "/chrome-win32.zip" and self.command in ("GET", "HEAD"):
            data, newest = chrome_zip(os.path.join(self.server.folder, "chrome-win32"))
            self.send(data, "application/zip", send_body, email.utils.formatdate(newest, usegmt=True))
        else:
            self.send_error(404)

    def send(self, body, content_type, send_body, last_modified=None):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        if last_modified:
            self.send_header("Last-Modified", last_modified)
        self.end_headers()
        if send_body:
            self.wfile.write(body)


def files_of(folder):
    return sorted(f for f in os.listdir(folder) if os.path.isfile(os.path.join(folder, f)))


def manifest(folder):
    files = files_of(folder)
    lines = ["jars=" + ",".join(files)]
    for f in files:
        info = os.stat(os.path.join(folder, f))
        lines.append("SIZEOF.%s=%d" % (f, info.st_size))
        lines.append("DATEOF.%s=%d" % (f, info.st_mtime_ns // 1000000))
    return "\n".join(lines) + "\n"


def chrome_zip(folder):
    buffer = io.BytesIO()
    newest = 0
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as z:
        for root, _, names in sorted(os.walk(folder)):
            for name in sorted(names):
                path = os.path.join(root, name)
                newest = max(newest, os.path.getmtime(path))
                z.write(path, "chrome-win32/" + os.path.relpath(path, folder).replace(os.sep, "/"))
    return buffer.getvalue(), newest


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.folder = os.path.abspath(sys.argv[2])
    if len(sys.argv) > 4:
        server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        server.tls.load_cert_chain(sys.argv[3], sys.argv[4])
    server.serve_forever()
