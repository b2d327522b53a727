namespace Solvelia.SSLVPN.Enumerations
{
    /// <summary>
    /// Application mode
    /// </summary>
    public enum AppModus
    {
        Standalone,
        Portable
    }
}
