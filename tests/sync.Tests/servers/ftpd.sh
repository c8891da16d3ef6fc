#!/bin/bash
# Starts Debian's pyftpdlib FTP server for the FTP tests on 127.0.0.1, port $1, with the user
# "synctest" (password "sync-test-password") whose home is /tmp/sync-ftpd/home. Does nothing when
# that server already runs.
set -e
port=$1
dir=/tmp/sync-ftpd
mkdir -p "$dir/home"
if [ -f "$dir/pid" ] && kill -0 "$(cat "$dir/pid")" 2>/dev/null; then
    exit 0
fi
nohup /usr/bin/python3 - "$port" "$dir/home" > "$dir/log" 2>&1 <<'SERVER' &
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
authorizer = DummyAuthorizer()
authorizer.add_user("synctest", "sync-test-password", sys.argv[2], perm="elradfmwMT")
FTPHandler.authorizer = authorizer
FTPServer(("127.0.0.1", int(sys.argv[1])), FTPHandler).serve_forever()
SERVER
echo $! > "$dir/pid"
for i in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
    sleep 0.1
done
cat "$dir/log" >&2
exit 1
