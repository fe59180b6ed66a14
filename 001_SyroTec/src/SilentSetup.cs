/*
 * Turns console flags into install settings and then, from the constructor, either installs a new
 * Melrefen service or upgrades one or all installed ones. ProcessParameters must fill
 * InstallSettings and InstallType before StartTask branches on them. Each path downloads
 * MelrefenService.zip beside the executable, extracts it and drives the service through the tools
 * helpers. Fatal errors print a message and call Environment.Exit(-1), which ends the whole
 * process at once, while skipped services in an upgrade only return.
 */
using SyroTec.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SyroTec
{
    public class SilentSetup
    {
        /// <summary>
        /// Stays Undefined unless -i19, -i20 or -o is given; if it is still Undefined, StartTask
        /// exits with -1.
        /// </summary>
        public SetupType InstallType { get; set; } = SetupType.Undefined;
        /// <summary>
        /// All work runs in the constructor, so creating an instance performs the install or
        /// upgrade; a parse error such as a non-numeric port throws from here.
        /// </summary>
        public SilentSetup(string[] param)
        {
            InstallSettings = new MelrefenServerSettings();
            ProcessParameters(param);
            StartTask();
        }
        public MelrefenServerSettings InstallSettings { get; set; }
        /// <summary>
        /// Package entry in use; during an upgrade of all services it is replaced for each service.
        /// </summary>
        public Models.InstallItem currentInstallItem { get; set; }

        private void StartTask()
        {

            if (InstallType == SetupType.InstallMelrefen19 || InstallType == SetupType.InstallMelrefen20)
                StartInstall(InstallType);
            else if (InstallType == SetupType.Upgrade)
                StartUpgrade();
            else
            {
                Console.WriteLine("Ingen versjon er valgt");
                Environment.Exit(-1);
            }
        }


        public void StartInstall(SetupType setuptype)
        {

            Console.WriteLine("\n** Starter installasjon av Melrefen service (" + InstallSettings.ServiceName + ")");

            // Install and upgrade use the same package path beside the executable.
            string _pakkenavn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelrefenService.zip");

            // A new install always takes the last entry flagged Beta, whatever -i chose. If no
            // entry matches, or the list cannot be had, nothing is installed and the exit code is -1.
            currentInstallItem = tools.GetVersions(VersionType.MelrefenService)?.Where(x => x.Beta == true).LastOrDefault();
            if (currentInstallItem != null)
            {
                Console.WriteLine("Laster ned filer .....");
                tools.DownloadFile("20", _pakkenavn, currentInstallItem);



                // The name check comes after the download, so an existing service name still costs
                // a download before the -1 exit.
                if (!tools.ServiceExists(InstallSettings.ServiceName))
                {
                    Console.WriteLine("Pakker ut filer .....");
                    if (tools.ExtractZip(_pakkenavn, InstallSettings.InstallPath))
                    {
                        Console.WriteLine("Installerer service .....");
                        // A return value of 0 counts as success; any other value aborts with -1
                        // before the registry settings are written.
                        if (tools.InstallService(InstallSettings.ServiceName, InstallSettings.InstallPath) == 0)
                        {
                            tools.SetServiceParameter(InstallSettings.ServiceName);
                            tools.WriteRegistrySettings(InstallSettings, currentInstallItem);
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            Console.WriteLine("Servicen ble ikke installert");
                            Environment.Exit(-1);
                        }
                    }
                    else
                    {
                        Console.WriteLine("FEIL: Feil ved utpakking av filer. Avbryter.");
                        Environment.Exit(-1);
                    }
                }
                else
                {
                    Console.WriteLine("Service med samme navn er allerede installert");
                    Environment.Exit(-1);
                }
                Console.WriteLine("\n**FERDIG**");

            }
            else
            {
                Console.WriteLine("FEIL: Fant ingen pakke å installere");
                Environment.Exit(-1);
            }

        }


        public void StartUpgrade()
        {

            if (InstallSettings.UpgradeAllServices)
            {
                // With -a, every listed server with a positive MsgPort is upgraded, optionally
                // filtered by database version.
                List<cServers> _list = tools.ListInstalledServers();
                foreach (cServers server in _list)
                {
                    if (server.MsgPort > 0)
                    {
                        string _dbVersion = tools.FormatDBVersion(server.DbVersion);
                        // An empty SelectedDatabaseVersion, from a bare -a, means no filter;
                        // -a2.0.47 upgrades only servers whose formatted version equals the string
                        // "2.0.47" exactly.
                        if (!string.IsNullOrEmpty(InstallSettings.SelectedDatabaseVersion))
                        {
                            if (_dbVersion != InstallSettings.SelectedDatabaseVersion)
                            {
                                continue;
                            }
                        }
                        // The raw integer DbVersion is passed on, not the formatted string used
                        // for filtering.
                        UpgradeService(server.Navn, server.DbVersion);
                    }
                }
            }
            else
            {
                // Without -a, a service name from -n is required; with neither, nothing is
                // upgraded and the process still exits 0.
                if (!string.IsNullOrEmpty(InstallSettings.ServiceName))
                {
                    cServers _server = tools.GetServiceParam(InstallSettings.ServiceName);
                    UpgradeService(InstallSettings.ServiceName, _server.DbVersion);
                }
            }
        }
        private void UpgradeService(string servicename, int dbversion)
        {
            string _pakkenavn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelrefenService.zip");
            cServers server = tools.GetServiceParam(servicename);
            // The package is matched by comparing each entry's dbVersion string with the integer's
            // decimal text; the last match wins.
            currentInstallItem = tools.GetVersions(VersionType.MelrefenService)?.Where(x => x.dbVersion == dbversion.ToString()).LastOrDefault();
            Console.WriteLine("Starter oppgradering av " + servicename);
            // These early returns skip only this service: in an -a run the loop goes on with the
            // next one, and the exit code stays 0.
            if (string.IsNullOrEmpty(server.Installdir))
            {
                Console.WriteLine("INFO: Tjenesten mangler Installdir. Avbryter...\n");
                return;
            }
            // So is a service with no package for its database version.
            if (currentInstallItem == null)
            {
                Console.WriteLine("INFO: Fant ingen pakke for databaseversjonen. Avbryter...\n");
                return;
            }
            // Status is read as display text: "Kjører" stops the service first, "Ukjent" aborts,
            // and any other status goes ahead without stopping.
            if (tools.CheckServiceStatus(servicename) == "Kjører")
            {
                Console.WriteLine("Stopper tjenesten .....");
                if (tools.StopService(servicename))
                    Console.WriteLine("Tjenesten er stoppet .....");
                else
                {
                    Console.WriteLine("FEIL: Kunne ikke stoppe tjenesten.");
                    Environment.Exit(-1);
                }
            }
            else if (tools.CheckServiceStatus(servicename) == "Ukjent")
            {
                Console.WriteLine("FEIL: Kunne ikke stoppe tjenesten! Ukjent status.");
                Environment.Exit(-1);
            }

            Console.WriteLine("Laster ned filer .....");
            tools.DownloadFile("20", _pakkenavn, currentInstallItem);

            // The directory is cleared only after the package has been downloaded and tested, so a
            // failed download or a broken package leaves the old files in place.
            if (!Ionic.Zip.ZipFile.IsZipFile(_pakkenavn, true))
            {
                Console.WriteLine("FEIL: Feil ved utpakking av filer. Avbryter.");
                Environment.Exit(-1);
            }
            tools.EmptyDirectory(new DirectoryInfo(server.Installdir), true);

            Console.WriteLine("Pakker ut filer .....");


            if (tools.ExtractZip(_pakkenavn, server.Installdir))
            {
                // Restart depends on the status after extraction, not before, so a service reading
                // "Stoppet" is started even if it was not running when the upgrade began.
                if (tools.CheckServiceStatus(servicename) == "Stoppet")
                {
                    Console.WriteLine("Starter tjenesten .....");
                    if (!tools.StartService(servicename, true))
                    {
                        Console.WriteLine("FEIL: Klarte ikke starte servicen på nytt!");
                        Environment.Exit(-1);
                    }
                }
            }
            else
            {
                Console.WriteLine("FEIL: Feil ved utpakking av filer. Avbryter.");
                Environment.Exit(-1);
            }

            Console.WriteLine("** FERDIG **\n");

        }

        /// <summary>
        /// Prosesserer innkommende argumenter
        /// </summary>
        private void ProcessParameters(string[] param)
        {
            // param includes the executable path at index 0; its first two characters normally
            // match no case, so it is skipped, as are unknown flags. A repeated flag overwrites
            // the earlier value.
            foreach (string arg in param)
            {
                // % stands in for a space so values with spaces need no quotes; for example,
                // -nMy%Server gives the name "My Server". The switch still uses arg, and val has
                // the same length because one character replaces one.
                string val = arg.Replace("%", " ");
                switch (arg.Substring(0, 2))
                {
                    case "-i":
                        // Any value other than 19 or 20 leaves InstallType unchanged.
                        if (val.Substring(2, arg.Length - 2) == "19")
                            InstallType = SetupType.InstallMelrefen19;
                        else if (val.Substring(2, arg.Length - 2) == "20")
                            InstallType = SetupType.InstallMelrefen20;
                        break;
                    case "-o":
                        InstallType = SetupType.Upgrade;
                        break;
                    case "-f":
                        InstallSettings.InstallPath = val.Substring(2, arg.Length - 2);
                        break;
                    case "-d":
                        InstallSettings.DatabasePath = val.Substring(2, arg.Length - 2);
                        break;
                    case "-t":
                        InstallSettings.DocumentPath = val.Substring(2, arg.Length - 2);
                        break;
                    case "-c":
                        // Convert.ToInt32 throws on non-numeric text, which escapes the
                        // constructor and makes Program exit with -1.
                        InstallSettings.MelrefenPort = Convert.ToInt32(val.Substring(2, arg.Length - 2));
                        break;
                    case "-p":
                        InstallSettings.ServerPort = Convert.ToInt32(val.Substring(2, arg.Length - 2));
                        break;
                    case "-n":
                        InstallSettings.ServiceName = val.Substring(2, arg.Length - 2);
                        break;
                    case "-s":
                        InstallSettings.Sessions = Convert.ToInt32(val.Substring(2, arg.Length - 2));
                        break;
                    case "-a":
                        // A bare -a gives an empty version string, meaning all servers; any text
                        // after it becomes the version filter.
                        InstallSettings.UpgradeAllServices = true;
                        InstallSettings.SelectedDatabaseVersion = val.Substring(2, arg.Length - 2);
                        break;
                }
            }
        }
        private bool ValidateSettings(MelrefenServerSettings _settings)
        {
            bool ret = true;
            try
            {

            }
            catch (Exception ex)
            {
                Console.WriteLine("INFO: " + ex.Message);
                ret = false;
            }
            return ret;
        }

      
    }
}
