// Stand-in for the .NET Framework's Installutil.exe as SyroTec uses it to register MelrefenService
// as a Windows service (test use only).
// Usage: mono Installutil.exe /name=NAME [/LogToConsole=false] "DIR\MelrefenService.exe"
// Creates HKLM\SYSTEM\CurrentControlSet\Services\NAME (Mono keeps the registry in files under
// MONO_REGISTRY_PATH). Fails (exit 1) when the name or path is missing, the exe does not exist,
// or the service key already exists.
using System;
using System.IO;
using Microsoft.Win32;

class Program
{
    static int Fail(string message)
    {
        Console.Error.WriteLine(message);
        return 1;
    }

    static int Main(string[] args)
    {
        string name = null, path = null;
        foreach (var raw in args)
        {
            string a = raw.Replace("\"", "").Trim();
            if (a.StartsWith("/name=", StringComparison.OrdinalIgnoreCase))
                name = a.Substring("/name=".Length).Trim();
            else if (a.StartsWith("/LogToConsole=", StringComparison.OrdinalIgnoreCase))
                continue;
            else if (a.Length > 0)
            {
                if (path != null) return Fail("Installutil: mer enn en sti oppgitt: " + path + ", " + a);
                path = a;
            }
        }
        if (string.IsNullOrEmpty(name)) return Fail("Installutil: /name=NAVN mangler.");
        if (string.IsNullOrEmpty(path)) return Fail("Installutil: stien til tjenesten mangler.");
        if (!File.Exists(path) && !File.Exists(path.Replace('\\', '/')))
            return Fail("Installutil: finner ikke filen " + path);

        string keyName = @"SYSTEM\CurrentControlSet\Services\" + name;
        using (var existing = Registry.LocalMachine.OpenSubKey(keyName))
            if (existing != null) return Fail("Installutil: tjenesten " + name + " finnes allerede.");

        using (var key = Registry.LocalMachine.CreateSubKey(keyName))
        {
            key.SetValue("ImagePath", "\"" + path + "\"", RegistryValueKind.String);
            key.SetValue("DisplayName", name, RegistryValueKind.String);
            key.SetValue("Type", 16, RegistryValueKind.DWord);
            key.SetValue("Start", 2, RegistryValueKind.DWord);
            key.SetValue("ErrorControl", 1, RegistryValueKind.DWord);
            key.SetValue("ObjectName", "LocalSystem", RegistryValueKind.String);
        }
        Console.WriteLine("Tjenesten " + name + " er installert.");
        return 0;
    }
}
