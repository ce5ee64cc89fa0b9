#!/bin/bash
# Stand-in printers for the agent: one snmpsimd (Debian package "snmpsim") per printer on UDP 161 of
# its loopback address. Needs root (port 161); snmpsimd drops to nobody:nogroup after binding.
#   127.0.0.11  colour printer (colour/public.snmprec), v3 auth SHA, priv AES-128
#   127.0.0.12  mono printer   (mono/public.snmprec),   v3 auth MD5, priv DES
# v1/v2c community "public"; v3 user "gartara", auth "gartaAuth2024", priv "gartaPriv2024"; v3 user
# "gartaraauth" with the same auth and no privacy; v3 user "gartaranone" with neither.
# Usage: start-printers.sh [stop]     (pid and log files in $PRINTERS_RUN_DIR, default /tmp/gartara-printers)
set -e
here="$(cd "$(dirname "$0")" && pwd)"
run="${PRINTERS_RUN_DIR:-/tmp/gartara-printers}"

stop() {
    for name in colour mono; do
        if [ -f "$run/$name.pid" ]; then
            pid="$(cat "$run/$name.pid")"
            kill "$pid" 2>/dev/null || true
            for _ in 1 2 3 4 5 6 7 8 9 10; do kill -0 "$pid" 2>/dev/null || break; sleep 0.3; done
            rm -f "$run/$name.pid"
        fi
    done
}

if [ "$1" = "stop" ]; then
    stop
    exit 0
fi

command -v snmpsimd >/dev/null || { echo "snmpsimd missing: apt-get install -y snmpsim" >&2; exit 1; }
stop
mkdir -p "$run"
chmod 755 "$run"

start() { # name address auth-proto priv-proto
    local name=$1 address=$2
    mkdir -p "$run/$name-cache"
    chown nobody:nogroup "$run/$name-cache"
    rm -f "$run/$name.log"
    # Served from a copy that the user nobody may read, wherever the checkout lies.
    rm -rf "$run/$name" && cp -r "$here/$name" "$run/$name" && chmod -R a+rX "$run/$name"
    # snmpsimd serves a data file per community (v1/v2c) or context name (v3). For the empty v3
    # context it looks for a file named after the UDP transport ID, hence the symlink
    # 1.3.6.1.6.1.1.0.snmprec -> public.snmprec in each data directory.
    snmpsimd --data-dir="$run/$name" --cache-dir="$run/$name-cache" \
        --agent-udpv4-endpoint="$address:161" \
        --v3-user=gartara --v3-auth-key=gartaAuth2024 --v3-auth-proto="$3" \
        --v3-priv-key=gartaPriv2024 --v3-priv-proto="$4" \
        --v3-user=gartaraauth --v3-auth-key=gartaAuth2024 --v3-auth-proto="$3" \
        --v3-user=gartaranone \
        --process-user=nobody --process-group=nogroup \
        --logging-method=file:"$run/$name.log" >"$run/$name.out" 2>&1 &
    echo $! >"$run/$name.pid"
}

start colour 127.0.0.11 SHA AES
start mono 127.0.0.12 MD5 DES
sleep 3
for name in colour mono; do
    kill -0 "$(cat "$run/$name.pid")" 2>/dev/null || { echo "$name printer failed, see $run/$name.out" >&2; exit 1; }
done
echo "printers started (logs and pids in $run)"
