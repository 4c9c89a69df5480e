#!/bin/sh
# Runs the built launcher under Mono against a registry and browsers made for each case.
root=$(cd "$(dirname "$0")/.." && pwd)
exe=$root/bin/Release/net48/launcher.exe stub=$root/stubs/chrome
app="--app=https://site.example/tools/bazi/ --window-size=1200,840"
pass=0 fail=0
unset XDG_DATA_HOME

# A fresh folder that is HOME, MONO_REGISTRY_PATH's parent and the current folder.
new() { T=$(mktemp -d); mkdir -p "$T/.local/share"; }

# Default https browser: ProgId $1 whose open command is $2.
reg() {
    k=$T/.mono/registry/CurrentUser/software/microsoft/windows/shell/associations/urlassociations/https/userchoice
    mkdir -p "$k"; printf '<values><value name="ProgId" type="string">%s</value></values>\n' "$1" >"$k/values.xml"
    k=$T/registry/ClassesRoot/$(printf %s "$1" | tr A-Z a-z)/shell/open/command
    mkdir -p "$k"; printf '<values><value name="" type="string">%s</value></values>\n' "$2" >"$k/values.xml"
}

# A browser under local application data: File.Exists sees the backslash name, Process.Start the slashed path.
install() {
    ln -s "$stub" "$T/.local/share/$1"
    p=$T/.local/share/$(printf %s "$1" | tr '\\' /); mkdir -p "${p%/*}"; ln -s "$stub" "$p"
}

check() {
    name=$1 want=$2; shift 2
    got=$(cd "$T" && HOME=$T MONO_REGISTRY_PATH=$T/registry mono "$exe" "$@")
    if [ "$got" = "$want" ]; then pass=$((pass + 1)); echo "ok   $name"
    else fail=$((fail + 1)); echo "FAIL $name: got '$got', want '$want'"; fi
    rm -rf "$T"
}

new; ln -s "$stub" "$T/chrome.exe"; reg ChromeHTML "\"$T/chrome.exe\" --single-argument %1"
check "quoted Chromium default" "chrome.exe $app"

new; ln -s "$stub" "$T/brave.exe"; reg BraveHTML "$T/brave.exe -- %1"
check "unquoted Chromium default" "brave.exe $app"

new; ln -s "$stub" "$T/firefox.exe"; reg FirefoxURL "\"$T/firefox.exe\" -osint -url %1"
install 'Microsoft\Edge\Application\msedge.exe'; install 'Google\Chrome\Application\chrome.exe'
check "Firefox default gives installed Edge" "msedge.exe $app"

new; reg ChromeHTML "\"$T/gone/chrome.exe\" --single-argument %1"
install 'Google\Chrome\Application\chrome.exe'
check "missing quoted default gives installed Chrome" "chrome.exe $app"

new; ln -s "$stub" "$T/chrome.exe"; reg ChromeHTML "\"$T/chrome.exe\" --single-argument %1"
check "/TAB starts no Chromium" "" x /TAB

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
