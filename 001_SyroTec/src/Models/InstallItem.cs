/*
 * Describes one installable package version, either the main program or the service. Items come
 * from tools.GetVersions, which reads the update server's list, or from
 * tools.GetLocalServiceSetups, which reads a local VersionInfo.xml. Type decides both the download
 * file name and the label prefix. VisibleName, also returned by ToString, turns the five-character
 * database version into a dotted form for display in lists.
 */
using System;

namespace SyroTec.Models
{
    public class InstallItem
    {
        private int _ItemIndex;
        private string _dbVersion;
        private string _MelrefenVersion;
        private string _Release;
        private VersionType _Type;
        private string _LocalPath;
        private bool _beta;
        private int _serviceVersion; 

        public InstallItem()
        {

        }

        /// <summary>
        /// Sets the type field directly; ServiceVersion, Beta and LocalPath keep their default
        /// values.
        /// </summary>
        public InstallItem(int ItemIndex, string dbVersion, string MelrefenVersion, string Release, VersionType Type)
        {
            this.ItemIndex = ItemIndex;
            this.dbVersion = dbVersion;
            this.MelrefenVersion = MelrefenVersion;
            this.Release = Release;
            this._Type = Type;
        }
        public override string ToString()
        {
            return VisibleName;
        }

        /// <summary>
        /// Beta versjon
        /// </summary>
        public bool Beta
        {
            get { return _beta; }
            set { _beta = value; }
        }
        /// <summary>
        /// tools.WriteRegistrySettings writes the V.2 registry layout only when this is 2, and
        /// tools.GetVersions sets 1 when the server sends an empty value.
        /// </summary>
        public int ServiceVersion
        {
            get { return _serviceVersion; }
            set { _serviceVersion = value; }
        }

        public string LocalPath
        {
            get { return _LocalPath; }
            set { _LocalPath = value; }
        }

        /// <summary>
        /// Filnavn for nedlasting avhenger av Type.
        /// </summary>
        public string FileName
        {
            // Type Melrefen gives "Melrefen.zip"; every other type gives "MelrefenService.zip".
            get
            {
                if (_Type == VersionType.Melrefen)
                    return "Melrefen.zip";
                else
                    return "MelrefenService.zip";
            }
        }
        /// <summary>
        /// Type (Melrefen eller Cordelserver)
        /// </summary>
        public VersionType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                this._Type = value;
            }
        }
        /// <summary>
        /// Rekkefølge i lista (ikke i bruk)
        /// </summary>
        public int ItemIndex
        {
            get
            {
                return _ItemIndex;
            }
            set
            {
                this._ItemIndex = value;
            }
        }
        /// <summary>
        /// Databaseversjon
        /// </summary>

        public string dbVersion
        {
            get
            {
                return _dbVersion;
            }
            set
            {
                this._dbVersion = value;
            }
        }
        public string MelrefenVersion
        {
            get
            {
                return _MelrefenVersion;
            }
            set
            {
                this._MelrefenVersion = value;
            }
        }
        /// <summary>
        /// Releasenr
        /// </summary>
        public string Release
        {
            get
            {
                return _Release;
            }
            set
            {
                this._Release = value;
            }
        }
        /// <summary>
        /// Navn som rapporteres til export liste
        /// </summary>
        public string VisibleName
        {
            get
            {
                // Guards the Substring calls below: a version shorter than five characters is
                // replaced by "00000" in the field itself. The label then shows (0.0.00), and
                // later reads of dbVersion also return "00000".
                if (_dbVersion.Length < 5)
                    _dbVersion = "00000";
                // Skips the first character and uses characters 1, 2 and 3–4. For example, type
                // MelrefenService, MelrefenVersion "X", dbVersion "12345" and Release "7" give
                // "Service X (2.3.45) Release:7".
                return ((_Type == VersionType.MelrefenService) ? "Service " : "Melrefen ") + _MelrefenVersion + " (" + _dbVersion.Substring(1, 1) + "." + _dbVersion.Substring(2, 1) + "." + _dbVersion.Substring(3, 2) + ") Release:" + _Release;
            }
        }
    }
}
