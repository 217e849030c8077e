#!/bin/sh
# Registers the Office stand-in the way an installed Office is found (OfficeOrg/OfficeInfo.cs): an
# App Paths key per Office program in Mono's LocalMachine registry (kept under /etc/mono/registry, so run it
# as root), whose default value names the LibreOffice program that does that program's work. OneNote and
# InfoPath are left out: nothing here reads their files, so the program skips them as not installed.
set -e
lo=/usr/lib/libreoffice/program
csharp -e '
foreach (var app in new[] { "winword.exe='$lo'/swriter", "excel.exe='$lo'/scalc", "powerpnt.exe='$lo'/simpress",
    "visio.exe='$lo'/sdraw", "mspub.exe='$lo'/sdraw" })
    using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + app.Split("=".ToCharArray())[0]))
        key.SetValue("", app.Split("=".ToCharArray())[1]);'
