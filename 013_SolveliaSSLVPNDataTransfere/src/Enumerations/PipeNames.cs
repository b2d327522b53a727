namespace Solvelia.SSLVPN.DataTransfere.Enumerations;

/// <summary>
/// Enumeration representing different Pipe Names.
/// </summary>
public enum PipeNames
{
    /// <summary>
    /// Pipe for async connections
    /// </summary>
    SolveliaSslVpnAsyncPipe,
    /// <summary>
    /// Pipe for synchronized connections with protection server 
    /// </summary>
    SolveliaSslVpnProtectionPipe,
    /// <summary>
    /// Pipe for synchronized connections with enrollment server 
    /// </summary>
    SolveliaSslVpnEnrollmentPipe,
    /// <summary>
    /// Pipe for async connections in DEBUG mode
    /// </summary>
    SolveliaSslVpnAsyncPipeDEBUG,
    /// <summary>
    /// Pipe for synchronized connections with protection server in DEBUG mode
    /// </summary>
    SolveliaSslVpnProtectionPipeDEBUG,
    /// <summary>
    /// Pipe for synchronized connections with enrollment server in DEBUG mode
    /// </summary>
    SolveliaSslVpnEnrollmentDEBUG,
}
