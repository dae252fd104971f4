:: Resets the Winsock catalog.|||Winsock reset.|||A broken Winsock catalog causes dropped or failed connections.
@echo off
netsh winsock reset
