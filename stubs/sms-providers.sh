#!/bin/bash
# Starts and stops the stand-in for the SMS providers' web services (stubs/SmsProviders) for one run.
#   eval "$(stubs/sms-providers.sh start [accounts file [config folder]])"   makes a certificate authority and a
#       certificate per provider host with openssl in a scratch folder, starts the stand-in in the background on
#       127.0.0.1, makes Mono trust the authority through a scratch XDG_CONFIG_HOME (or the given config folder, e.g.
#       the tests' own), and prints the environment of the run.
#   stubs/sms-providers.sh stop                             ends the stand-in started by the printed environment.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
hosts="api.twilio.com tls-test.twilio.com rest.nexmo.com rest.textmagic.com www.intellisoftware.co.uk"

case "${1:-}" in
start)
    accounts="$(realpath "${2:-$here/SmsProviders/accounts.txt}")"
    dir="$(mktemp -d /tmp/sms-providers.XXXXXX)"
    config="${3:-$dir/config}"
    mkdir -p "$dir/certs" "$config"
    cd "$dir/certs"
    openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=SMS providers stand-in CA ${dir##*.}" -keyout ca.key -out ca.crt \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    for h in $hosts; do
        openssl req -new -newkey rsa:2048 -nodes -subj "/CN=$h" -keyout "$h.key" -out "$h.csr" 2>/dev/null
        printf 'subjectAltName=DNS:%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "$h" > "$h.ext"
        openssl x509 -req -in "$h.csr" -CA ca.crt -CAkey ca.key -CAcreateserial -days 30 -extfile "$h.ext" -out "$h.crt" 2>/dev/null
    done
    XDG_CONFIG_HOME="$config" cert-sync --quiet --user ca.crt >/dev/null
    dotnet build "$here/SmsProviders/SmsProviders.csproj" -nologo -v q --disable-build-servers --artifacts-path "$dir/art" > "$dir/build.log" 2>&1 \
        || { cat "$dir/build.log" >&2; exit 1; }
    : > "$dir/stand-in.log"  # there before the loop below reads it
    nohup dotnet "$dir/art/bin/SmsProviders/debug/SmsProviders.dll" 0 "$dir/certs" "$accounts" "$dir/outbox.jsonl" > "$dir/stand-in.log" 2>&1 &
    echo $! > "$dir/pid"
    for _ in $(seq 100); do
        port="$(sed -n 's/^listening on 127.0.0.1:\([0-9]*\)$/\1/p' "$dir/stand-in.log")"
        [ -n "$port" ] && break
        kill -0 "$(cat "$dir/pid")" 2>/dev/null || { cat "$dir/stand-in.log" >&2; exit 1; }
        sleep 0.2
    done
    [ -n "$port" ] || { echo "the stand-in did not start; see $dir/stand-in.log" >&2; exit 1; }
    echo "export https_proxy=http://127.0.0.1:$port"
    echo "export XDG_CONFIG_HOME=$config"
    echo "export SMS_PROVIDERS_DIR=$dir"
    echo "export SMS_OUTBOX=$dir/outbox.jsonl"
    ;;
stop)
    [ -f "${SMS_PROVIDERS_DIR:-}/pid" ] && kill "$(cat "$SMS_PROVIDERS_DIR/pid")" 2>/dev/null || true
    ;;
*)
    echo "usage: $0 start [accounts file [config folder]] | stop" >&2; exit 2
    ;;
esac
