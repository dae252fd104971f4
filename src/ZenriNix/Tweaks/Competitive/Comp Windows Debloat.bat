:: Removes news, weather and tips apps.|||Preinstalled apps removed.|||They update and run in the background for nothing.
@echo off
powershell -NoProfile -Command "Get-AppxPackage *BingNews*,*BingWeather*,*Getstarted* | Remove-AppxPackage"
