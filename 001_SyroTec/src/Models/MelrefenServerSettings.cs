/*
 * Options for installing or upgrading one service, which tools.WriteRegistrySettings writes into
 * that service's Parameters registry key.
 */
namespace SyroTec.Models
{
    public class MelrefenServerSettings
    {
        /// <summary>
        /// Antall sesjoner
        /// </summary>
        public int Sessions { get; set; } = 2;

        public MelrefenServerSettings()
        {
            UpgradeAllServices = false;
        }

        public string InstallPath { get; set; }
        public string DatabasePath { get; set; }
        public string DocumentPath { get; set; }
        public string ServiceName { get; set; }
        public int MelrefenPort { get; set; }
        public int ServerPort { get; set; }
        public int LogLevel { get; set; }
        public bool UpgradeAllServices { get; set; }
        public string SelectedDatabaseVersion { get; set; }
    }
}
