# Launcher for aiosmtpd (Debian: python3-aiosmtpd), a real SMTP server for trying the e-mail
# operator. It offers AUTH (PLAIN/LOGIN) without TLS, because the operator always signs in,
# accepts any user and password, and writes every mail it receives into a Maildir.
# Usage: /usr/bin/python3 smtpd.py <port> <maildir>
import sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

controller = Controller(Mailbox(sys.argv[2]), hostname="127.0.0.1", port=int(sys.argv[1]),
                        authenticator=lambda *args: AuthResult(success=True), auth_require_tls=False)
controller.start()
print("SMTP on 127.0.0.1:" + sys.argv[1], flush=True)
while True:
    time.sleep(3600)
