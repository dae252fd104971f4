:: Clears the DNS cache.|||DNS cache flushed.|||Stale DNS entries can send you to old server addresses.
@echo off
ipconfig /flushdns
