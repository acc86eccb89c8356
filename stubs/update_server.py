#!/usr/bin/env python3
"""Stand-in for the update server that CommonUtil's TransferUtil talks to; the real one can't be had here.

python3 stubs/update_server.py [--port N] FOLDER serves on 127.0.0.1 and computes every answer from FOLDER:
  GET  /api/windows/tool?toolType=T&winOs=W&x86X64=A  the file T_W_A_VERSION.EXT with the highest VERSION
  GET  /resources/tool/NAME                           that file's bytes
  POST /api/windows/flashReport                       appends the form body as a line to FOLDER/flashReports.log
Request targets may be absolute URLs, as a proxy receives them.
"""
import argparse
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit


def version_of(name, prefix):
    """The VERSION of a file named PREFIX + VERSION.EXT, as numbers, or None when the name does not fit."""
    if not name.startswith(prefix):
        return None
    parts = os.path.splitext(name[len(prefix):])[0].split(".")
    return tuple(int(p) for p in parts) if all(p.isdigit() for p in parts) else None


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type="application/json; charset=utf-8"):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def answer_json(self, value):
        self.answer(200, json.dumps(value).encode())

    def do_GET(self):
        target = urlsplit(self.path)
        if target.path == "/api/windows/tool":
            query = {k: v[0] for k, v in parse_qs(target.query).items()}
            prefix = "_".join(query.get(k, "") for k in ("toolType", "winOs", "x86X64")) + "_"
            found = [(version_of(n, prefix), n) for n in os.listdir(self.server.folder)]
            found = [f for f in found if f[0] is not None]
            if not found:
                self.answer_json({"code": "1", "msg": f"no tool fits {prefix}VERSION", "data": None})
                return
            name = max(found)[1]
            host, port = self.server.server_address[:2]
            self.answer_json({"code": "0", "msg": "success", "data": {
                "toolName": name,
                "toolUrl": f"http://{host}:{port}/resources/tool/{quote(name)}",
                "toolVersion": os.path.splitext(name[len(prefix):])[0],
                "packageSize": os.path.getsize(os.path.join(self.server.folder, name))}})
        elif target.path.startswith("/resources/tool/"):
            path = os.path.join(self.server.folder, os.path.basename(unquote(target.path)))
            if os.path.isfile(path):
                with open(path, "rb") as f:
                    self.answer(200, f.read(), "application/octet-stream")
            else:
                self.answer(404, b"not found", "text/plain")
        else:
            self.answer(404, b"not found", "text/plain")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if urlsplit(self.path).path != "/api/windows/flashReport":
            self.answer(404, b"not found", "text/plain")
            return
        with open(os.path.join(self.server.folder, "flashReports.log"), "ab") as log:
            log.write(body + b"\n")
        self.answer_json({"code": "0", "msg": "success"})


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8000)
    parser.add_argument("folder")
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.folder = args.folder
    server.serve_forever()


if __name__ == "__main__":
    main()
