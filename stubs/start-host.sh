#!/bin/bash
# Starts the host for ADA (prosody with stubs/prosody/ and the ada service stand-in) if it is not
# already running, and registers alice, bob and carol (password: secret). Idempotent.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
data="${ADA_HOST_DIR:-/tmp/ada-host}"
mkdir -p "$data/certs"
if ! (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null; then
    sed "s#@DATA@#$data#g" "$here/prosody/prosody.cfg.lua" > "$data/prosody.cfg.lua"
    cp "$here/prosody/groups.txt" "$data/groups.txt"
    chown -R prosody:prosody "$data" 2>/dev/null || true
    nohup prosody --config "$data/prosody.cfg.lua" >/dev/null 2>&1 &
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null && break; sleep 0.2; done
fi
for user in alice bob carol; do
    prosodyctl --config "$data/prosody.cfg.lua" register "$user" localhost secret
done
if ! pgrep -f "ada-service.py" >/dev/null; then
    nohup python3 "$here/ada-service.py" "$data" >> "$data/ada-service.log" 2>&1 &
    for i in $(seq 50); do grep -q connected "$data/ada-service.log" 2>/dev/null && break; sleep 0.2; done
fi
