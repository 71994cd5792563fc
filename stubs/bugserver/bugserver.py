#!/usr/bin/env python3
# Stand-in for the bug-report web service (BugSubmission.asmx, SOAP 1.1) that the
# BugSubmissionService client calls. SubmitException and SubmitException_B3Up are accepted; each
# report (version, exception text) is appended to the reports file and printed.
# Usage: python3 bugserver.py [reports-file] [port]   (127.0.0.1, port 18082 by default)
import sys, time
import xml.etree.ElementTree as ET
from http.server import HTTPServer, BaseHTTPRequestHandler

REPORTS = sys.argv[1] if len(sys.argv) > 1 else "bugreports.txt"
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 18082
NS = "{http://tempuri.org/}"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            call = ET.fromstring(data).find("{%s}Body" % SOAP)[0]
            method = call.tag.replace(NS, "")
            if method not in ("SubmitException", "SubmitException_B3Up"):
                raise ValueError("unknown method " + method)
            text = call.findtext(NS + "strException") or ""
            version = call.findtext(NS + "strVersion") or "unknown"
        except Exception as e:
            return self.reply(500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>" % e)
        report = "=== %s version %s\n%s\n" % (time.strftime("%Y-%m-%d %H:%M:%S"), version, text)
        with open(REPORTS, "a") as f:
            f.write(report)
        print(report, flush=True)
        self.reply(200, '<%sResponse xmlns="http://tempuri.org/" />' % method)

    def reply(self, code, body):
        out = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
               '</soap:Body></soap:Envelope>' % (SOAP, body)).encode()
        self.send_response(code)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(out)))
        self.end_headers()
        self.wfile.write(out)


if __name__ == "__main__":
    print("bug-report server on 127.0.0.1:%d, reports to %s" % (PORT, REPORTS), flush=True)
    HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
