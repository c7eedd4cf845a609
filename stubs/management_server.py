#!/usr/bin/python3
"""Stand-in: the device provider's management server, on 127.0.0.1 at the port that Settings.ini's
SERVER_URL names. Each request is a JSON POST whose "q" names the call:
  init                the licence answer: always refuses (result_code 1).
  phone_verification  makes a random OTP for that serial and phone and prints it (the SMS).
  otp_validation      checks that OTP: answers an expiry a year on, or refuses a wrong one.
  register            a device code per serial (dc), a certificate over the posted public key signed
                      by this server's own key (mc), and its own test UIDAI certificate (uidai_cert),
                      whose private key it keeps beside this file in uidai_key.pem.
Runs with Debian's python3 and python3-cryptography."""
import base64, configparser, datetime, json, os, secrets, sys, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse
from cryptography import x509
from cryptography.hazmat.primitives import hashes, serialization
from cryptography.hazmat.primitives.asymmetric import rsa
from cryptography.x509.oid import NameOID

HERE = os.path.dirname(os.path.abspath(__file__))


def load_key(name):
    path = os.path.join(HERE, name)
    if not os.path.exists(path):
        key = rsa.generate_private_key(public_exponent=65537, key_size=2048)
        with open(path, "wb") as f:
            f.write(key.private_bytes(serialization.Encoding.PEM, serialization.PrivateFormat.PKCS8,
                                      serialization.NoEncryption()))
    with open(path, "rb") as f:
        return serialization.load_pem_private_key(f.read(), password=None)


def certificate(subject, public_key, issuer, signer, days):
    now = datetime.datetime.utcnow()
    cert = (x509.CertificateBuilder()
            .subject_name(x509.Name([x509.NameAttribute(NameOID.COMMON_NAME, subject)]))
            .issuer_name(x509.Name([x509.NameAttribute(NameOID.COMMON_NAME, issuer)]))
            .public_key(public_key).serial_number(x509.random_serial_number())
            .not_valid_before(now).not_valid_after(now + datetime.timedelta(days=days))
            .sign(signer, hashes.SHA256()))
    return base64.b64encode(cert.public_bytes(serialization.Encoding.DER)).decode()


UIDAI_KEY = load_key("uidai_key.pem")
PROVIDER_KEY = load_key("provider_key.pem")
UIDAI_CERT = certificate("UIDAI test", UIDAI_KEY.public_key(), "UIDAI test", UIDAI_KEY, 3650)
OTPS = {}


def init(req):
    return {"result_code": 1, "result": "device not activated"}


def phone_verification(req):
    otp = "%06d" % secrets.randbelow(1000000)
    OTPS[(req["serial_no"], req["phone_no"])] = otp
    print("OTP for %s (%s): %s" % (req["phone_no"], req["serial_no"], otp), flush=True)
    return {"result_code": 0, "result": "OTP sent"}


def otp_validation(req):
    if not req.get("otp") or OTPS.get((req["serial_no"], req["phone_no"])) != req["otp"]:
        return {"result_code": 1, "result": "wrong OTP"}
    del OTPS[(req["serial_no"], req["phone_no"])]
    expiry = datetime.date.today() + datetime.timedelta(days=365)
    return {"result_code": 0, "result": "phone verified", "expiry": expiry.isoformat()}


def register(req):
    serial, env = req["info"]["device_info"]["serial_no"], req["env"]
    if env not in ("P", "S", "PP") or not serial:
        return {"result_code": 1, "result": "bad env or serial", "env": env}
    device_key = serialization.load_der_public_key(base64.b64decode(req["device_public_key"]))
    dc = str(uuid.uuid5(uuid.NAMESPACE_OID, serial))
    mc = certificate(dc, device_key, "FenvaRo provider", PROVIDER_KEY, 365)
    return {"result_code": 0, "result": "registered", "env": env, "dc": dc, "mc": mc, "uidai_cert": UIDAI_CERT}


CALLS = {"init": init, "phone_verification": phone_verification, "otp_validation": otp_validation,
         "register": register}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        try:
            req = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
            answer = CALLS[req["q"]](req)
        except Exception as e:
            answer = {"result_code": 2, "result": "bad request: %r" % e}
        body = json.dumps(answer).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    settings = configparser.ConfigParser()
    settings.read(os.path.join(HERE, "..", "Settings.ini"))
    port = urlparse(settings["RDService"]["SERVER_URL"]).port
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("management server stand-in on 127.0.0.1:%d" % port, flush=True)
    server.serve_forever()
