@echo off
rem Registers file types to open with a program, for the current user:
rem   RegisterBatFile.bat rf .ext;.ext "<program path>"
rem cmd splits the arguments at the semicolons too, so the program path is the last one.
if /i not "%~1"=="rf" exit /b 1
set extensions=
:next
shift
if "%~2"=="" goto register
set extensions=%extensions% %1
goto next
:register
set "program=%~1"
for %%e in (%extensions%) do call :associate %%e
exit /b 0

:associate
reg add "HKCU\Software\Classes\%1" /ve /d "PeldeRen%1" /f >nul
reg add "HKCU\Software\Classes\PeldeRen%1\shell\open\command" /ve /d "\"%program%\" \"%%1\"" /f >nul
exit /b 0
