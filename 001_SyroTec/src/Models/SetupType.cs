namespace SyroTec.Models
{
    /// <summary>
    /// The setup operation being carried out.
    /// </summary>
    public enum SetupType
    {
        /// <summary>
        /// Undefined setup.
        /// </summary>
        Undefined,

        /// <summary>
        /// Installing Melrefen 1.9.
        /// </summary>
        InstallMelrefen19,

        /// <summary>
        /// Installing Melrefen 2.0.
        /// </summary>
        InstallMelrefen20,

        /// <summary>
        /// Upgrading from Melrefen 1.9 to 2.0.
        /// </summary>
        Upgrade
    }
}
