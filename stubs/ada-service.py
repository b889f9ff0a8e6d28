#!/usr/bin/env python3
# Stand-in for the PBX's ada service: an XEP-0114 component (ada.localhost) on the local prosody.
# It stores the settings element's variables per sender's bare JID and returns them, records
# parked calls, answers anything else with service-unavailable, and writes what it holds to
# ada-service.json (and a log line) in the data folder.
import hashlib, json, os, socket, sys
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape, quoteattr

SETTINGS, CALLACTION = "urn:ada:settings", "urn:ada:callaction"
data_dir = sys.argv[1]
state_file = os.path.join(data_dir, "ada-service.json")
state = {"settings": {}, "parked": []}
if os.path.exists(state_file):
    with open(state_file) as f:
        state = json.load(f)

sock = socket.create_connection(("127.0.0.1", 5347))
send = lambda text: sock.sendall(text.encode("utf-8"))
send("<stream:stream xmlns='jabber:component:accept' xmlns:stream='http://etherx.jabber.org/streams' to='ada.localhost'>")
parser = ET.XMLPullParser(["start", "end"])
depth = 0


def save(line):
    with open(state_file, "w") as f:
        json.dump(state, f, indent=1)
    print(line, flush=True)


def reply(iq, body="", kind="result"):
    send("<iq type='%s' id=%s from=%s to=%s>%s</iq>" % (kind, quoteattr(iq.get("id", "")), quoteattr(iq.get("to", "")),
                                                       quoteattr(iq.get("from", "")), body))


def on_iq(iq):
    if iq.get("type") not in ("get", "set"):
        return
    bare = iq.get("from", "").split("/")[0]
    query = iq[0] if len(iq) else None
    if query is not None and query.tag == "{%s}settings" % SETTINGS:
        held = state["settings"].setdefault(bare, {})
        if iq.get("type") == "set":
            for var in query:
                held[var.get("name")] = var.text or ""
            save("settings of %s: %s" % (bare, json.dumps(held)))
            return reply(iq)
        body = "".join("<variable name=%s>%s</variable>" % (quoteattr(k), escape(v)) for k, v in held.items())
        return reply(iq, "<settings xmlns='%s'>%s</settings>" % (SETTINGS, body))
    if query is not None and query.tag == "{%s}callaction" % CALLACTION and iq.get("type") == "set":
        if query.get("action") == "CallPark":
            state["parked"].append({"from": bare, "call": query.get("call")})
            save("parked call %s for %s" % (query.get("call"), bare))
            return reply(iq)
    reply(iq, "<error type='cancel'><service-unavailable xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>", "error")


while True:
    chunk = sock.recv(65536)
    if not chunk:
        break
    parser.feed(chunk)
    for event, elem in parser.read_events():
        if event == "start":
            depth += 1
            if depth == 1:
                secret = hashlib.sha1((elem.get("id") + "ada-secret").encode()).hexdigest()
                send("<handshake>%s</handshake>" % secret)
        else:
            depth -= 1
            if depth == 1:
                if elem.tag.endswith("}handshake"):
                    print("ada service: connected as ada.localhost", flush=True)
                elif elem.tag.endswith("}iq"):
                    on_iq(elem)
                elem.clear()
