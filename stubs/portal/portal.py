#!/usr/bin/env python3
"""Stand-in for the AV portal web service (www.avportal.example): the paths and commands that the
portal client (src/MultiAntivirus/WebIntegration) calls, over HTTPS. It keeps what it is sent in a
JSON file and answers from it in the XML that the client reads.

    python3 portal.py CERT KEY STATEFILE     (listens on 127.0.0.1:443)
"""
import json, os, ssl, sys, threading
from html import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

CERT, KEY, STATE = sys.argv[1:4]
lock = threading.Lock()
state = {"popolarity": [], "suspect": [], "suspecturl": [], "huge": [], "virfound": [], "problems": []}
if os.path.exists(STATE):
    state.update(json.load(open(STATE)))


def save():
    with open(STATE, "w") as f:
        json.dump(state, f)


def result(text):
    return "<result>%s</result>" % escape(text)


def error(text):
    return "<error>%s</error>" % escape(text)


def add(table, item, key, required):
    """Stores item unless a required field is empty or an item with the same key is there."""
    missing = [r for r in required if not item.get(r)]
    if missing:
        return error("missing " + ", ".join(missing))
    if any(old.get(key) == item.get(key) for old in state[table]):
        return result("already in the database")
    item["id"] = len(state[table]) + 1
    state[table].append(item)
    save()
    return result("true")


def precognitive(q):
    cmd = q.get("CMD", "")
    if cmd == "popolarityadd":
        item = {k: q.get(k, "") for k in ("APPCODE", "APPNAME", "APPPATH", "APPAUTHOR", "APPVERSION", "APPHASHCRC", "APPHASHMD")}
        return add("popolarity", item, "APPHASHMD", ("APPNAME", "APPHASHMD"))
    if cmd == "popolaritylist":
        rows = ["\n".join(p[k] for k in ("APPNAME", "APPPATH", "APPAUTHOR", "APPVERSION", "APPHASHCRC", "APPHASHMD")) for p in state["popolarity"]]
        return "<list%s>%s</list%s>" % (q.get("RNDCODE", ""), escape("\n".join(rows)), q.get("RNDCODE", ""))
    if cmd == "suspectadd":
        item = {"APPRND": q.get("APPRND", ""), "BASE64": q.get("SUSPECTEDBASE64", ""),
                "PANICTYPE": q.get("PANICTYPE", ""), "EMAIL": q.get("EMAIL", ""), "NOTE": q.get("NOTE", "")}
        return add("suspect", item, "BASE64", ("BASE64",))
    if cmd == "suspectget":
        for s in state["suspect"]:
            if str(s["id"]) == q.get("SUSPECTID", ""):
                return "<base64>%s</base64>" % s["BASE64"]
        return error("suspect not found")
    if cmd == "suspectlist":
        return "<list>%s</list>" % "\n".join(str(s["id"]) for s in state["suspect"])
    if cmd == "suspecturladd":
        item = {k: q.get(k, "") for k in ("CATEGORY", "SUSPECTED", "NOTE")}
        return add("suspecturl", item, "SUSPECTED", ("SUSPECTED",))
    if cmd == "suspecturllist":
        rnd = q.get("RNDCODE", "")
        return "<list%s>%s</list%s>" % (rnd, escape("\n".join(u["SUSPECTED"] for u in state["suspecturl"])), rnd)
    if cmd == "panichugeadd":
        if "TOT" not in q:
            items = [{k: q.get(k, "") for k in ("MD", "CRC", "PATH", "AUTHOR", "VERSION", "BASE")}]
        else:
            items = [{k: q.get(k + str(i), "") for k in ("MD", "CRC", "PATH", "AUTHOR", "VERSION", "BASE")} for i in range(int(q["TOT"] or 0))]
        answers = []
        for item in items:
            item["APPRND"] = q.get("APPRND", "")
            answers.append(add("huge", item, "MD", ("MD", "BASE")))
        errors = [a for a in answers if a.startswith("<error>")]
        if errors or not items:
            return errors[0] if errors else error("no item")
        return result("true") if result("true") in answers else result("already in the database")
    return error("unknown command [%s]" % cmd)


def statistic(q):
    if q.get("CMD") != "virfoundadd":
        return error("unknown command")
    if not q.get("VIRNAME"):
        return result("virus name is empty")
    state["virfound"].append({k: q.get(k, "") for k in ("VIRNAME", "UPLOADFILE", "HOOK", "ENGINE")})
    save()
    return result("ok")


def problems(q):
    if q.get("cmd") != "viste.add" or not q.get("name"):
        return error("unknown command or empty name")
    state["problems"].append({k: q.get(k, "") for k in ("viste", "name", "desc")})
    save()
    return result("ok")


PAGES = {"/vhosts/avportal/apiprecongitiveav.php": precognitive,
         "/vhosts/avportal/apistatisticvirus.php": statistic,
         "/vhosts/avportal/problems.php": problems}


class Handler(BaseHTTPRequestHandler):
    def answer(self, query):
        url = urlsplit(self.path)
        page = PAGES.get(url.path)
        q = {k: v[0] for k, v in parse_qs(query, keep_blank_values=True).items()}
        with lock:
            body = page(q) if page else None
        self.send_response(200 if body else 404)
        self.send_header("Content-Type", "text/xml")
        data = (body or "not found").encode()
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.answer(urlsplit(self.path).query)

    def do_POST(self):
        self.answer(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())

    def log_message(self, *args):
        pass


server = ThreadingHTTPServer(("127.0.0.1", 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(CERT, KEY)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
