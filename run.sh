#!/usr/bin/env bash
# Instala o que falta, sobe o Firebird com bases novas, o substituto do SQL Server, compila e hospeda os
# tres web services em http://127.0.0.1:8080/ (nginx + fastcgi-mono-server4).
#   bash run.sh        deixa os servicos no ar ate Ctrl-C
#   bash run.sh test   roda os testes de tests/ e derruba tudo no fim
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=/tmp/wstintometrico
DATA=/var/lib/firebird/3.0/data
FBPASS=masterkey

pkgs=()
command -v mono >/dev/null || pkgs+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || pkgs+=(mono-fastcgi-server4)
command -v nginx >/dev/null || pkgs+=(nginx-light)
[ -x /usr/sbin/firebird ] || pkgs+=(firebird3.0-server)
command -v isql-fb >/dev/null || pkgs+=(firebird3.0-utils)
if [ ${#pkgs[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${pkgs[@]}"
fi

stop() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  pkill -f 'fastcgi-mono-server4.exe' 2>/dev/null || true
  pkill -f 'stubs/sqlserver/server.py' 2>/dev/null || true
}
stop
mkdir -p "$RUN"

# Firebird: bases novas a partir de db/*.sql, senha do SYSDBA igual a do Web.config
service firebird3.0 stop >/dev/null 2>&1 || true
rm -f "$DATA"/TINTO_TESTE.fdb "$DATA"/ARQUIVOS.fdb "$DATA"/controleacesso.fdb
service firebird3.0 start
for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
if ! echo "create database '127.0.0.1:$DATA/TINTO_TESTE.fdb';" | isql-fb -q -user SYSDBA -password "$FBPASS" 2>/dev/null; then
  OLD=$(. /etc/firebird/3.0/SYSDBA.password; echo "$ISC_PASSWORD")
  echo "create database '127.0.0.1:$DATA/TINTO_TESTE.fdb'; alter user SYSDBA password '$FBPASS';" |
    isql-fb -q -user SYSDBA -password "$OLD"
fi
for db in ARQUIVOS controleacesso; do
  echo "create database '127.0.0.1:$DATA/$db.fdb';" | isql-fb -q -user SYSDBA -password "$FBPASS"
done
for db in TINTO_TESTE ARQUIVOS controleacesso; do
  isql-fb -q -bail -user SYSDBA -password "$FBPASS" -i "$ROOT/db/$db.sql" "127.0.0.1:$DATA/$db.fdb"
done

# substituto do SQL Server (stubs/sqlserver) em 127.0.0.1:1433
python3 "$ROOT/stubs/sqlserver/server.py" >"$RUN/sqlserver.log" 2>&1 &

# compila para web/bin e hospeda web/
dotnet build "$ROOT/src/wsTintometrico.csproj" -nologo -v q
cat >"$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy; uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  server {
    listen 127.0.0.1:8080;
    root $ROOT/web;
    location / { include /etc/nginx/fastcgi_params;
                 fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
                 fastcgi_param PATH_INFO ""; fastcgi_pass 127.0.0.1:9000; }
  }
}
CONF
(cd "$RUN" && exec fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1) &
nginx -c "$RUN/nginx.conf"
for i in $(seq 60); do
  curl -sf -o /dev/null http://127.0.0.1:8080/WebServiceTinto.asmx?wsdl && break; sleep 2
done
echo "servicos no ar: http://127.0.0.1:8080/WebServiceTinto.asmx, WebServiceAtualizacao.asmx, WebServiceFormulas.asmx"

if [ "${1:-}" = test ]; then
  trap stop EXIT
  dotnet test "$ROOT/tests/wsTintometrico.Tests.csproj" -nologo
else
  trap stop INT TERM
  wait
fi
