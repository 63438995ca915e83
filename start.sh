#!/usr/bin/env bash
# Starts the CMS stand-in on 127.0.0.1:5080 and the app on the Android device stand-in (stubs/Device).
# A line "resume" on standard input brings the app back to the foreground. The app's files: $ANDROID_FILES_DIR.
set -e
cd "$(dirname "$0")"
dotnet build stubs/Cms/Cms.csproj && dotnet build stubs/Device/Device.csproj
dotnet run --no-build --project stubs/Cms -- --port 5080 &
trap "kill $!" EXIT
export CMS_BASE_URL=http://127.0.0.1:5080
dotnet run --no-build --project stubs/Device
