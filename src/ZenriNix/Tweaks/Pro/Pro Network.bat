:: Turns off ECN and TCP timestamps.|||Leaner TCP.|||Fewer header options mean smaller and simpler packets.
@echo off
netsh int tcp set global ecncapability=disabled
netsh int tcp set global timestamps=disabled
