:: Removes more preinstalled apps.|||More apps removed.|||They update and run in the background for nothing.
@echo off
powershell -NoProfile -Command "Get-AppxPackage *People*,*ZuneMusic*,*SolitaireCollection*,*GetHelp* | Remove-AppxPackage"
