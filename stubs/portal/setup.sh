#!/bin/sh
# Sets up and starts the stand-in AV portal (portal.py): a test certificate authority of its own
# and a certificate for www.avportal.example, trusted by the system store and by Mono; the name
# pointed at this machine; the service on 127.0.0.1:443. Its data: /var/lib/avportal.
set -e
dir=/var/lib/avportal
mkdir -p "$dir"
if [ ! -f "$dir/server.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=AV portal stand-in test CA" \
    -keyout "$dir/ca.key" -out "$dir/ca.crt" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=www.avportal.example" \
    -keyout "$dir/server.key" -out "$dir/server.csr" 2>/dev/null
  printf 'subjectAltName=DNS:www.avportal.example\n' > "$dir/san.ext"
  openssl x509 -req -in "$dir/server.csr" -CA "$dir/ca.crt" -CAkey "$dir/ca.key" -CAcreateserial \
    -days 3650 -extfile "$dir/san.ext" -out "$dir/server.crt" 2>/dev/null
fi
cp "$dir/ca.crt" /usr/local/share/ca-certificates/avportal-standin-ca.crt
update-ca-certificates >/dev/null 2>&1
cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
grep -q "www.avportal.example" /etc/hosts || echo "127.0.0.1 www.avportal.example" >> /etc/hosts
if ! curl -s -o /dev/null https://www.avportal.example/vhosts/avportal/problems.php; then
  setsid python3 "$(dirname "$0")/portal.py" "$dir/server.crt" "$dir/server.key" "$dir/state.json" \
    >"$dir/portal.log" 2>&1 < /dev/null &
  for i in 1 2 3 4 5 6 7 8 9 10; do
    curl -s -o /dev/null https://www.avportal.example/vhosts/avportal/problems.php && break
    sleep 0.5
  done
fi
