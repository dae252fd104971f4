:: Sets a hidden NVIDIA driver option that turns off display power saving.|||Hidden NVIDIA option.|||The driver then never lowers display power during a game.
@echo off
reg add "HKLM\SYSTEM\CurrentControlSet\Services\nvlddmkm\Global\NVTweak" /v DisplayPowerSaving /t REG_DWORD /d 0 /f
