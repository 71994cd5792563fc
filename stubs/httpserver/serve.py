# Stands in for the web server a pims://host/path link names (ComponentDownloadForm's download):
# serves the files of one folder by HTTP GET on 127.0.0.1.
# Usage: python3 stubs/httpserver/serve.py FOLDER [PORT]   (port 18090 by default)
import functools, http.server, sys

port = int(sys.argv[2]) if len(sys.argv) > 2 else 18090
handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=sys.argv[1])
http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()
