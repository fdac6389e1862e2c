#!/usr/bin/env bash
# 25175选课系统
#   ./run.sh start   install what is missing, build, start the stand-ins and the host,
#                    serve the site at http://127.0.0.1:8080/ until stopped (Ctrl-C)
#   ./run.sh test    the same on a copy of web/ and a fresh database, then the tests
set -u
cd "$(dirname "$0")"
ROOT=$(pwd)
MODE=${1:-start}
PIDS=()

install() {
    if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
        apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete mono-fastcgi-server4 nginx || exit 1
    fi
}

build() {
    dotnet build Galsalor.csproj -c Release -v q -nologo || exit 1
    dotnet build stubs/SqlServer -c Release -v q -nologo -o "$ROOT/.run/sqlserver" || exit 1
}

wait_port() { # port seconds
    for _ in $(seq 1 "$2"); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "nothing answers on port $1" >&2
    return 1
}

stop() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
    for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null; done
    wait 2>/dev/null
}

serve() { # web-folder run-folder database http sql reg fastcgi
    WEB=$1 RUN=$2
    mkdir -p "$RUN"
    dotnet "$ROOT/.run/sqlserver/SqlServer.dll" "$5" "$3" "$WEB/App_Data/Galsalor.sql" >"$RUN/sqlserver.log" 2>&1 &
    PIDS+=($!)
    wait_port "$5" 60 || return 1
    sed "s/@REG_PORT@/$6/" stubs/RegServer/regserver.conf >"$RUN/regserver.conf"
    sed -e "s|@RUN@|$RUN|g" -e "s|@WEB@|$WEB|" -e "s/@HTTP_PORT@/$4/" -e "s/@FCGI_PORT@/$7/" host/nginx.conf >"$RUN/nginx.conf"
    sed -i -e "s/127.0.0.1,[0-9]*;/127.0.0.1,$5;/" -e "s|http://127.0.0.1:[0-9]*\"|http://127.0.0.1:$6\"|" "$WEB/Web.config"
    env -u http_proxy -u HTTP_PROXY -u https_proxy -u HTTPS_PROXY \
        fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$7" >"$RUN/fastcgi.log" 2>&1 &
    PIDS+=($!)
    wait_port "$7" 60 || return 1
    nginx -c "$RUN/nginx.conf" -p "$RUN" || return 1
    wait_port "$4" 30 || return 1
    curl -s -o /dev/null --max-time 120 "http://127.0.0.1:$4/Admin/AdminLogin.aspx"
}

install
build
trap stop EXIT
case "$MODE" in
start)
    serve "$ROOT/web" "$ROOT/.run/site" "$ROOT/web/App_Data/Galsalor.db" 8080 1433 8090 9070 || exit 1
    echo "serving http://127.0.0.1:8080/ (Ctrl-C stops)"
    wait
    ;;
test)
    P=${TEST_PORTS:-0}   # a port offset, so that two test runs can share a machine
    T="$ROOT/.run/test$P"
    rm -rf "$T" && mkdir -p "$T"
    cp -r web "$T/web" && rm -f "$T/web/App_Data/"*.db && cp tests/site/*.aspx "$T/web/"
    serve "$T/web" "$T/run" "$T/Galsalor.db" $((8081+P)) $((14331+P)) $((8181+P)) $((9071+P)) || { echo "0 passed, 1 failed"; exit 1; }
    SITE_URL=http://127.0.0.1:$((8081+P))/ dotnet test tests/Galsalor.Tests --nologo "${@:2}" 2>&1 | tee "$T/test.log"
    passed=$(grep -oE "Passed: +[0-9]+" "$T/test.log" | grep -oE "[0-9]+" | tail -1)
    failed=$(grep -oE "Failed: +[0-9]+" "$T/test.log" | grep -oE "[0-9]+" | tail -1)
    passed=${passed:-0} failed=${failed:-1}
    echo "$passed passed, $failed failed"
    [ "$failed" = 0 ] && [ "$passed" -gt 0 ]
    ;;
*)
    echo "usage: ./run.sh start|test" >&2; exit 2 ;;
esac
