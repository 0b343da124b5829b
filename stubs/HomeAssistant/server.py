# Stand-in for a Home Assistant server (not rebuilt): it listens on 127.0.0.1, answers every POST
# with an empty JSON list and prints the request it received, one line each:
#   POST <path> <Authorization header> <body>
# Start: python3 stubs/HomeAssistant/server.py [port]   (port 0 picks a free one; default 8123)
import http.server
import sys


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        print(f"POST {self.path} {self.headers.get('Authorization')} {body}", flush=True)
        answer = b"[]"
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, *args):
        pass


server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8123), Handler)
print(f"listening {server.server_port}", flush=True)
server.serve_forever()
