# Stand-in for the studio's app-list server, which the more-games curtain (MoreGamesCurtain) reads its list of
# games and their banners from. It serves files kept beside it and makes no answer up: milestones.txt for the list
# address, banner.png (a blank placeholder) for every banner address, and "404" for anything else.
# Start it with `python3 stubs/MoreGamesServer/server.py [PORT]` (8080 if none) and start the game with
# `http_proxy=http://127.0.0.1:PORT`: the game asks this proxy for those addresses.
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

here = os.path.dirname(os.path.abspath(__file__))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urlsplit(self.path).path
        if path == '/ios/milestones.txt':
            name, kind = 'milestones.txt', 'text/plain'
        elif path.startswith('/banners/'):
            name, kind = 'banner.png', 'image/png'
        else:
            self.send_error(404)
            return
        with open(os.path.join(here, name), 'rb') as f:
            body = f.read()
        self.send_response(200)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler).serve_forever()
