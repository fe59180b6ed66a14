/*
 * Pairs a Version with a Uri; both are plain properties with no checks or defaults.
 */
using System;

namespace Oppdatering
{
    public class NewAppVersion
    {
        private Version m_version;
        private Uri m_url;

        public Version Version { get { return m_version; } set { m_version = value; } }
        public Uri URL { get { return m_url; } set { m_url = value; } }
    }
}
