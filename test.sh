#!/usr/bin/env bash
# 啟動資料庫與網站、執行測試，結束時停止所啟動的
cd "$(dirname "$0")"
./start.sh || exit 1
trap ./stop.sh EXIT
dotnet test tests -nologo
