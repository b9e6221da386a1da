#!/bin/bash
# Builds the client and runs it with nothing on port 49321, then against the server stand-in.
cd "$(dirname "$0")"
grep -q opcserver.example /etc/hosts || echo '127.0.0.1 opcserver.example' >> /etc/hosts
dotnet build src -o out || exit 1
pass=0 fail=0
expect() { # expect GREP-STATUS PATTERN
  grep -q -- "$2" <<<"$out"
  if [ $? = $1 ]; then ((++pass)); else ((++fail)); echo "FAIL: $1 '$2' in: $out"; fi
}
out=$(dotnet out/TestClient.dll)
expect 0 '^\*\*\* Failure: '
expect 0 '^Finished\.$'
setsid dotnet run stubs/OpcServer.cs DemoClient '<password>' 'nsu=KEPServerEX ;ns=2;s=Channel1.Device1.Tag1=42' & server=$!
for i in $(seq 120); do (echo >/dev/tcp/127.0.0.1/49321) 2>/dev/null && break; sleep 1; done
out=$(dotnet out/TestClient.dll)
kill -- -$server
expect 0 '^Tag Value :42$'
expect 0 '^161: '
expect 1 '^160: '
expect 0 '^Finished\.$'
echo "$pass passed, $fail failed"
[ $fail = 0 ]
