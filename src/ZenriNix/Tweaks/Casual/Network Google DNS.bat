:: Sets Google DNS on connected adapters.|||DNS set to Google.|||A fast DNS server shortens the wait before each connection.
@echo off
powershell -NoProfile -Command "Get-NetAdapter | Where-Object Status -eq Up | Set-DnsClientServerAddress -ServerAddresses 8.8.8.8,8.8.4.4"
