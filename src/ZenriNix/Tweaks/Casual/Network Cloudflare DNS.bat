:: Sets Cloudflare DNS on connected adapters.|||DNS set to Cloudflare.|||A fast DNS server shortens the wait before each connection.
@echo off
powershell -NoProfile -Command "Get-NetAdapter | Where-Object Status -eq Up | Set-DnsClientServerAddress -ServerAddresses 1.1.1.1,1.0.0.1"
