:: Tunes TCP for games.|||TCP tuned.|||Receive side scaling spreads network work over the cores.
@echo off
netsh int tcp set heuristics disabled
netsh int tcp set global rss=enabled
