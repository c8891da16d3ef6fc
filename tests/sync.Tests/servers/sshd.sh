#!/bin/bash
# Starts OpenSSH's sshd for the SFTP tests on 127.0.0.1, port $1, with its own config and host
# key, and a user "synctest" who logs in with a password or with the key user_key. Needs root and
# Debian's openssh-server. Does nothing when that server already runs.
set -e
port=$1
dir=/tmp/sync-sshd
mkdir -p "$dir" /run/sshd
if [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; then
    exit 0
fi
id synctest >/dev/null 2>&1 || useradd -m -s /bin/bash synctest
echo 'synctest:sync-test-password' | chpasswd
[ -f "$dir/host_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$dir/host_key"
[ -f "$dir/user_key" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f "$dir/user_key"
cp "$dir/user_key.pub" "$dir/authorized_keys"
cat > "$dir/sshd_config" <<CONFIG
Port $port
ListenAddress 127.0.0.1
HostKey $dir/host_key
PidFile $dir/sshd.pid
UsePAM no
PasswordAuthentication yes
PubkeyAuthentication yes
AuthorizedKeysFile $dir/authorized_keys
StrictModes no
Subsystem sftp internal-sftp
CONFIG
/usr/sbin/sshd -f "$dir/sshd_config"
for i in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
    sleep 0.1
done
echo "sshd did not start" >&2
exit 1
