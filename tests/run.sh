#!/usr/bin/env bash
# Builds e-POP and its tests, then runs them from the test output folder, e-POP's folder during the run.
set -e
cd "$(dirname "$0")"
dotnet build Tests.csproj -c Release -nologo -v q
cd bin/Release/net48
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" mono xunit.console.exe Tests.dll -parallel none "$@"
