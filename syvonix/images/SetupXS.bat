@echo off
rem Installs the MySQL server without questions through the Windows package manager.
winget install --id Oracle.MySQL --exact --silent --accept-package-agreements --accept-source-agreements
