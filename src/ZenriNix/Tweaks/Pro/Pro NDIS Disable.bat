:: Disables the network data usage driver.|||Data usage monitor off.|||It counts every network packet in the NDIS stack.
@echo off
reg add HKLM\SYSTEM\CurrentControlSet\Services\Ndu /v Start /t REG_DWORD /d 4 /f
