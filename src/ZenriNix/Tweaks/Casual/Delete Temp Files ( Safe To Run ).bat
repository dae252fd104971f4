:: Deletes the files in your temp folder.|||Temp folder cleaned.|||Old temp files only take up disk space.
@echo off
del /f /s /q "%TEMP%\*" >nul 2>&1 & exit /b 0
