#!/usr/bin/env bash
# Starts the CMS stand-in on 127.0.0.1:5080 and the app on the Android device stand-in (stubs/Device).
# Lines on standard input act as the device (see README); --offline starts the device without a network. The app's files: $ANDROID_FILES_DIR.
set -e
cd "$(dirname "$0")"
dotnet build stubs/Cms/Cms.csproj && dotnet build stubs/Device/Device.csproj
dotnet run --no-build --project stubs/Cms -- --port 5080 --data "$PWD/stubs/Cms/data" &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done
export CMS_BASE_URL=http://127.0.0.1:5080
dotnet run --no-build --project stubs/Device -- PELLATIA.Droid "$@"
