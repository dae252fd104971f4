:: Sets the Ethernet MTU to 1500.|||MTU 1500.|||A full-size MTU avoids fragmented packets.
@echo off
netsh interface ipv4 set subinterface "Ethernet" mtu=1500 store=persistent
