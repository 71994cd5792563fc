#!/usr/bin/env python3
# Stand-in for the Dashboard update server named by prefs UpdateServer. It looks at a folder of
# release packages named Dashboard-<version>.<ext>; GET /version answers the newest version found
# there as plain text (404 when the folder holds none).
# Usage: python3 updateserver.py [releases-folder] [port]   (127.0.0.1, port 18081 by default)
import os, re, sys
from http.server import HTTPServer, BaseHTTPRequestHandler

FOLDER = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(__file__), "releases"))
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 18081


def newest():
    found = []
    for name in os.listdir(FOLDER) if os.path.isdir(FOLDER) else []:
        m = re.match(r"Dashboard-(\d+(?:\.\d+){1,3})\.", name)
        if m:
            found.append(tuple(int(p) for p in m.group(1).split(".")))
    return ".".join(map(str, max(found))) if found else None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = self.path.split("?")[0].strip("/")
        body = (newest() or "").encode() if path == "version" else b""
        self.send_response(200 if body else 404)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    print("update server on 127.0.0.1:%d, releases in %s" % (PORT, FOLDER), flush=True)
    HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
