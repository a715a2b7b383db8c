#!/usr/bin/env python3
"""Stand-in for the two outside HTTP endpoints Portal.exe posts to (not part of this project):

POST /api/DeclarationAttach  the JSON web API of DAL.WebAPIUnit.ADD_webapi. The body is the JSON
    list that WebAPIUnit.getJsonStr makes; for each document it answers
    "<fileName without .pdf>,<pre_entry_id>,<code>,OK|", or "...,NoOK|" when the document is
    refused: an empty file, a .pdf whose bytes are not a PDF, or a pre_entry_id that is not "A0"
    and 16 digits.
POST /api/AttachedUpload     the attachment upload of frmPortal.FileUpload. It reads the multipart
    form (TYPE, EntryID, CreateTime, CreatePerson, file1), stores file1 under the received folder
    and answers {"result":"ok"}; a missing or empty file gets {"result":"error"}.

Usage: server.py PORT RECEIVED_FOLDER   (binds 127.0.0.1)
"""
import base64, email, email.policy, json, os, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def declaration_reply(docs):
    reply = ""
    for doc in docs:
        name = re.sub(r"\.pdf$", "", doc.get("fileName") or "", flags=re.I)
        data = base64.b64decode(doc.get("fileStreambytes") or "")
        refused = (not data or (name != doc.get("fileName") and not data.startswith(b"%PDF"))
                   or not re.fullmatch(r"A0\d{16}", doc.get("pre_entry_id") or ""))
        reply += "%s,%s,%s,%s|" % (name, doc.get("pre_entry_id"), doc.get("code"), "NoOK" if refused else "OK")
    return reply


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.path.startswith("/api/DeclarationAttach"):
            self.answer(declaration_reply(json.loads(body.decode("utf-8"))), "text/plain")
        elif self.path.startswith("/api/AttachedUpload"):
            self.answer(json.dumps({"result": self.store(body)}), "application/json")
        else:
            self.send_error(404)

    do_post = do_POST  # ADD_webapi sends the method in lower case

    def store(self, body):
        head = b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n"
        form = email.message_from_bytes(head + body, policy=email.policy.HTTP)
        fields = {p.get_param("name", header="content-disposition"): p for p in form.iter_parts()}
        upload = fields.get("file1")
        data = upload.get_payload(decode=True) if upload is not None else None
        if not data:
            return "error"
        folder = os.path.join(sys.argv[2], fields["EntryID"].get_content().strip() if "EntryID" in fields else "")
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, os.path.basename(upload.get_filename())), "wb") as f:
            f.write(data)
        return "ok"

    def answer(self, text, content_type):
        data = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
