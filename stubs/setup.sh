#!/bin/sh
# Installs what the program, its stand-ins and its tests need on Debian (run as root).
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete xvfb xauth clamav-daemon p7zip-full curl python3 openssl ca-certificates >/dev/null
# Windows' machine-wide Run key, which every Windows has, in Mono's registry (UserMode reads it).
mkdir -p /etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/run
sh "$(dirname "$0")/portal/setup.sh"
