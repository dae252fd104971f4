:: Turns off the dynamic tick and the platform clock.|||Timers steady.|||A steady timer tick keeps frame times even.
@echo off
bcdedit /set disabledynamictick yes
bcdedit /set useplatformclock false
