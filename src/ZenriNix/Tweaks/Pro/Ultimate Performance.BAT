:: Adds and activates the Ultimate Performance power plan.|||Ultimate Performance on.|||The plan keeps the CPU and devices at full power.
@echo off
for /f "tokens=4" %%g in ('powercfg -duplicatescheme e9a42b02-d5df-448d-aa00-03f14749eb61') do powercfg -setactive %%g
