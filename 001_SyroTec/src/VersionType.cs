/*
 * Defines two version kinds as enum values, numbered from zero.
 */
namespace SyroTec
{
    public enum VersionType
    {
        /// <summary>
        /// Being first, this is the default value.
        /// </summary>
        MelrefenService,
        Melrefen
    }
}
