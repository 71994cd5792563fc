#!/usr/bin/env python3
"""Stands in for a mail provider's POP3 server (for the Email Checker component).

Usage: pop3server.py PORT MAILROOT
Serves on 127.0.0.1:PORT. Each folder MAILROOT/<user> is a mailbox: its file `password` holds the
password and its *.eml files (in name order) are the messages, read afresh at each login, so a
file dropped in is new mail. Commands: USER, PASS, STAT, LIST, RETR, DELE, NOOP, RSET, QUIT
(deleted messages are removed from the folder at QUIT). A wrong user or password is refused.
"""
import os
import socketserver
import sys


class Session(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode("utf-8", "replace"))

    def handle(self):
        root = self.server.root
        user, files, deleted = None, None, set()
        self.reply("+OK POP3 stand-in ready")
        for raw in self.rfile:
            parts = raw.decode("utf-8", "replace").strip().split(" ", 1)
            cmd, arg = parts[0].upper(), (parts[1] if len(parts) > 1 else "")
            if cmd == "QUIT":
                for n in deleted:
                    os.remove(files[n - 1][0])
                self.reply("+OK bye")
                return
            if files is None:
                if cmd == "USER":
                    user = arg
                    self.reply("+OK user accepted")
                elif cmd == "PASS" and user is not None:
                    box = os.path.join(root, os.path.basename(user))
                    try:
                        with open(os.path.join(box, "password")) as f:
                            ok = f.read().strip() == arg
                    except OSError:
                        ok = False
                    if not ok:
                        user = None
                        self.reply("-ERR invalid user or password")
                        continue
                    names = sorted(n for n in os.listdir(box) if n.endswith(".eml"))
                    files = []
                    for n in names:
                        with open(os.path.join(box, n), "rb") as f:
                            lines = f.read().decode("utf-8", "replace").splitlines()
                        files.append((os.path.join(box, n), lines, sum(len(l) + 2 for l in lines)))
                    self.reply("+OK mailbox locked and ready")
                else:
                    self.reply("-ERR authenticate first")
                continue
            live = [n for n in range(1, len(files) + 1) if n not in deleted]
            if cmd == "NOOP":
                self.reply("+OK")
            elif cmd == "RSET":
                deleted.clear()
                self.reply("+OK")
            elif cmd == "STAT":
                self.reply("+OK %d %d" % (len(live), sum(files[n - 1][2] for n in live)))
            elif cmd == "LIST" and arg == "":
                self.reply("+OK %d messages" % len(live))
                for n in live:
                    self.reply("%d %d" % (n, files[n - 1][2]))
                self.reply(".")
            elif cmd in ("LIST", "RETR", "DELE"):
                n = int(arg) if arg.isdigit() else 0
                if n not in live:
                    self.reply("-ERR no such message")
                elif cmd == "LIST":
                    self.reply("+OK %d %d" % (n, files[n - 1][2]))
                elif cmd == "DELE":
                    deleted.add(n)
                    self.reply("+OK deleted")
                else:
                    self.reply("+OK %d octets" % files[n - 1][2])
                    for line in files[n - 1][1]:
                        self.reply("." + line if line.startswith(".") else line)
                    self.reply(".")
            else:
                self.reply("-ERR unknown command")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    server = Server(("127.0.0.1", int(sys.argv[1])), Session)
    server.root = sys.argv[2]
    print("pop3server: listening on 127.0.0.1:%s" % sys.argv[1], flush=True)
    server.serve_forever()
