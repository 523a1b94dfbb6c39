#!/usr/bin/env bash
# Run as root from the checkout: installs what is missing, starts CUPS with the cups-pdf printer
# "PDF" as the default, builds the solution and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-devel mono-4.0-service xvfb xauth libgdiplus cups printer-driver-cups-pdf poppler-utils"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
lpstat -r | grep -q "scheduler is running" || cupsd
for _ in $(seq 60); do lpstat -r | grep -q "scheduler is running" && break; sleep 0.5; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -E
lpadmin -d PDF
dotnet build BrisaTec.slnx -c Release
packages_folder=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages_folder/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/Tests.dll -parallel none
