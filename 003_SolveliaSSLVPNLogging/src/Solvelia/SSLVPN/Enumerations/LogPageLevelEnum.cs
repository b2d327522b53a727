/*
 * Display levels for every entry or only errors and warnings.
 */
namespace Solvelia.SSLVPN.Enumerations
{
    public enum LogPageLevelEnum
    {
        All,
        ErrorWarning,
    }
}
