# Runs Debian's pyftpdlib (a real FTP server) for the big data exports of the Silvertool server:
# python3 ftp-serveur.py <folder> on 127.0.0.1:21, with the user and password that Synchro_BigDatas uses.
# SIZE is answered in ASCII mode too: Mono's FtpWebRequest asks the size before it sets the binary mode.
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        self._current_type = 'i'
        return FTPHandler.ftp_SIZE(self, path)


authorizer = DummyAuthorizer()
authorizer.add_user('<ftp-user>', '<ftp-password>', sys.argv[1])
Handler.authorizer = authorizer
FTPServer(('127.0.0.1', 21), Handler).serve_forever()
