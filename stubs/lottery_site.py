#!/usr/bin/env python3
"""Stand-in for the national lottery's site and the update server, which can't be reached here.

It serves the files under stubs/site/ on 127.0.0.1 (port as the argument, 8080 when none), and
the program reaches it through the runtime's proxy setting:

    python3 stubs/lottery_site.py 8080
    http_proxy=http://127.0.0.1:8080 dotnet src/bin/Debug/net10.0/NationalLotteryScraper.dll

WebClient then sends "GET http://HOST/PATH?QUERY HTTP/1.1", which is answered with the file
site/HOST/PATH?QUERY (site/HOST/index.html for "/"), or 404 when there is no such file.
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

SITE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "site")


class SiteHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        name = url.path.lstrip("/") or "index.html"
        if url.query:
            name += "?" + url.query
        path = os.path.join(SITE, url.hostname or "", name)
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as page:
            body = page.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain" if path.endswith(".txt") else "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    print(f"Serving {SITE} on 127.0.0.1:{port}", flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), SiteHandler).serve_forever()
