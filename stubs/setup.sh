#!/bin/bash
# One-time setup of this machine for the stand-ins (Debian, as root, from the repository root).
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q mono-complete xvfb
# The programs fetch from update.vendor.example: the UpdateServer stand-in answers on this machine.
grep -q 'update\.vendor\.example' /etc/hosts || echo "127.0.0.1 update.vendor.example" >> /etc/hosts
# Every Windows registry holds HKLM\SYSTEM\CurrentControlSet\Services; Mono's starts empty.
mkdir -p /etc/mono/registry/LocalMachine/system/currentcontrolset/services
# SyroTec starts <runtime dir>Installutil, and under Mono the runtime dir has no trailing separator.
runtime=$(echo 'System.Console.Write(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory());' > /tmp/runtimedir.cs && csharp /tmp/runtimedir.cs)
dotnet build stubs/Installutil/Installutil.csproj
cp stubs/Installutil/bin/Debug/net48/Installutil.exe "${runtime}Installutil"
