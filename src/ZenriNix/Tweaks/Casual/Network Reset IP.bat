:: Resets the TCP/IP stack.|||TCP/IP reset.|||It undoes broken IP settings that slow or stop connections.
@echo off
netsh int ip reset
