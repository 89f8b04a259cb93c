#!/bin/bash
# Bygger och startar Pyramid webbtjänst under Mono: WTS-ersättningen (stubs/Wts), fastcgi-mono-server4 och nginx.
#   001_Pyramid/host.sh       tjänsten på http://127.0.0.1:8090/ tills den stoppas (Ctrl+C)
#   001_Pyramid/host.sh test  en kopia av webbplatsen i en temporär mapp med loggning och filhämtning påslagna; kör testerna
set -e
cd "$(dirname "$0")/.."
root=$PWD
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap exit INT TERM
dotnet build Pyramid.slnx -nologo -v q
if [ "$1" = test ]; then
    http=8190 fastcgi=9190 wts=8900 files=$run/files site=$run/site
    mkdir -p "$files" "$site/App_Data"
    printf '%%PDF-1.4 Pyramid test\n' > "$files/a.pdf"
    cp -r 001_Pyramid/Web.config 001_Pyramid/*.aspx 001_Pyramid/bin "$site"
    sed -i "s|<value>8800</value>|<value>$wts</value>|; s|<value>False</value>|<value>True</value>|" "$site/Web.config"
    echo '<LogSettings><EnableLogging>true</EnableLogging><AlsoLogRequestAndResponseContent>true</AlsoLogRequestAndResponseContent></LogSettings>' > "$site/App_Data/logsettings.xml"
else
    http=8090 fastcgi=9090 wts=8800 files=${WTS_FILES:-$run/files} site=$root/001_Pyramid
    mkdir -p "$files" "$site/App_Data"
fi
# Företag 1 har en motor, företag 2 är tillfälligt inte nåbart, övriga finns inte.
mono stubs/Wts/bin/Debug/net48/Wts.exe $wts "$files" 1=$((wts + 1)) 2=0 &
wtspid=$!
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fastcgi > "$run/fastcgi.log" 2>&1 &
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $run; fastcgi_temp_path $run; proxy_temp_path $run; uwsgi_temp_path $run; scgi_temp_path $run;
    server {
        listen 127.0.0.1:$http;
        root $site;
        location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:$fastcgi; }
    }
}
CONF
nginx -c "$run/nginx.conf" -p "$run" &
for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:$http/ && break; sleep 1; done
echo "Pyramid webbtjänst: http://127.0.0.1:$http/"
if [ "$1" != test ]; then wait; exit; fi
export PYRAMID_URL=http://127.0.0.1:$http/ PYRAMID_SITE=$site WTS_FILES=$files
xunit="mono ${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe 001_Pyramid/tests/bin/Debug/net48/Pyramid.Tests.dll"
$xunit -notrait Wts=Stopped
kill $wtspid; wait $wtspid || true
$xunit -trait Wts=Stopped
