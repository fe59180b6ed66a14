/*
 * Describes one installable package for a Melrefen server or its service. It holds the versions,
 * release, type, local download path and flags as plain properties. FileName and VisibleName
 * derive an archive name and a display label from Type and the version strings, and VisibleName
 * needs dbVersion set first.
 */
using System;

namespace SyroTec
{
    public class InstallItem
    {
        int _ItemIndex;
        /// <summary>
        /// Digit string read by position in VisibleName; if it is shorter than five characters,
        /// VisibleName replaces it with "00000".
        /// </summary>
        string _dbVersion;
        string _MelrefenVersion;
        string _Release;
        VersionType _Type;
        string _LocalPath;
        bool _beta;
        int _serviceVersion;

        public InstallItem()
        {
        }

        /// <summary>
        /// LocalPath is left null, Beta false and ServiceVersion 0; they are set afterwards through
        /// their properties.
        /// </summary>
        public InstallItem(int ItemIndex, string dbVersion, string MelrefenVersion, string Release, VersionType Type)
        {
            this.ItemIndex = ItemIndex;
            this.dbVersion = dbVersion;
            this.MelrefenVersion = MelrefenVersion;
            this.Release = Release;
            this._Type = Type;
        }
        
        public bool Beta
        {
            get { return _beta; }
            set { _beta=value; }
        }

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

        public string FileName
        {
            get 
            {
               

                // Any type other than Melrefen, Service included, maps to the service archive name.
                return (_Type==VersionType.Melrefen ? "Melrefen.zip" : "MelrefenService.zip"); 
            }
        }

        public VersionType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public int ItemIndex
        {
            get { return _ItemIndex; }
            set { _ItemIndex = value; }
        }

        public string dbVersion
        {
            get { return _dbVersion; }
            set { _dbVersion = value; }
        }

        public string MelrefenVersion
        {
            get { return _MelrefenVersion; }
            set { _MelrefenVersion = value; }
        }

        public string Release
        {
            get { return _Release; }
            set { _Release = value; }
        }
        // Hack! ((Melrefen eller service)+ versjon + release)
        public string VisibleName
        {
            // Only MelrefenService is labelled "Service", while FileName tests for Melrefen. For
            // example, MelrefenVersion "5.1", dbVersion "120471" and Release "3" on a
            // MelrefenService item give "Service 5.1 (2.0.47) Release:3"; characters past the
            // fifth are ignored.
            get 
            {
                // This getter writes to the field, so a value such as "123" leaves both dbVersion
                // and the label reading "00000", shown as (0.0.00). An item made with the empty
                // constructor has a null dbVersion here until it is set.
                if (_dbVersion.Length < 5)
                    _dbVersion = "00000";
                // Builds major.minor.patch from fixed positions in dbVersion after its first
                // character, as tools.FormatDBVersion does; for example "12047" becomes "2.0.47".
                return ((_Type == VersionType.MelrefenService ? "Service " : "Melrefen ") + _MelrefenVersion + " (" + this._dbVersion.Substring(1,1) + "."+ _dbVersion.Substring(2,1) +"." + this._dbVersion.Substring(3,2) +") Release:" + _Release); 
            }
        }


        

    }
}
