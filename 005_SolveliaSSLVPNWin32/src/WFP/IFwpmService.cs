namespace Solvelia.SSLVPN.Win32.WFP;

public interface IFwpmService
{
    /// <summary>
    /// True while a filter engine session is open.
    /// </summary>
    bool EngineIsActive { get; }

    /// <summary>
    /// Opens a dynamic engine session and makes sure the client's sublayer exists.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Adds the filters that permit this client's DNS queries and block everyone else's.
    /// </summary>
    void InitializeBlockFilters();

    /// <summary>
    /// Permits DNS queries through the tunnel interface with the given LUID.
    /// </summary>
    void AddBlockFilter(ulong luidValue);

    /// <summary>
    /// Removes the permit filters of the tunnel interface with the given LUID.
    /// </summary>
    void RemoveBlockFilter(ulong luidValue);

    /// <summary>
    /// Removes every filter and closes the engine session.
    /// </summary>
    void RemoveAllBlockFilters();
}
