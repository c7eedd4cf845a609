#!/usr/bin/env bash
# Installs what the build and the tests need (Debian's Mono, gcc, python3-cryptography), builds,
# and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v gcc >/dev/null || ! /usr/bin/python3 -c 'import cryptography' 2>/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete gcc python3-cryptography >/dev/null
fi
export MONO_IOMAP=all
dotnet test tests/RDService.Tests.csproj
