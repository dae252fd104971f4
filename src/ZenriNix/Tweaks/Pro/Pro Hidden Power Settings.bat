:: Shows hidden processor power settings.|||Hidden settings shown.|||Boost mode and core parking can then be set in Power Options.
@echo off
powercfg -attributes SUB_PROCESSOR PERFBOOSTMODE -ATTRIB_HIDE
powercfg -attributes SUB_PROCESSOR CPMINCORES -ATTRIB_HIDE
