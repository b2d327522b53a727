namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;

using Core.Stores;

/// <summary>
/// Portable Commands Password Base-Context-Wrapper
/// </summary>
internal class PortableCommandPasswordBaseContextWrapper
{
    /// <summary>
    ///  Constructor Portable Commands Password Base-Context-Wrapper
    /// </summary>
    /// <param name="portbaleCommandConnectionContextWrapper">PortbaleCommandConnectionContextWrapper</param>
    /// <param name="portbaleCommandAppContextWrapper">PortbaleCommandAppContextWrapper</param>
    /// <param name="portableStore">PortableStore</param>
    /// <param name="exception">Exception</param>
    public PortableCommandPasswordBaseContextWrapper(
        PortableCommandConnectionContextWrapper portbaleCommandConnectionContextWrapper,
        PortableCommandAppContextWrapper portbaleCommandAppContextWrapper,
        IPortableStore portableStore,
        Action<Exception> exception)
    {
        // This composes the connection and app wrappers instead of copying their members. Since
        // both are classes, later changes to their properties are seen through this wrapper too.
        this.PortbaleCommandConnectionContextWrapper = portbaleCommandConnectionContextWrapper;
        this.PortbaleCommandAppContextWrapper = portbaleCommandAppContextWrapper;
        this.PortableStore = portableStore;
        // Exception holds a callback that takes an Exception, not an exception instance. Nothing
        // here checks it for null.
        this.Exception = exception;
    }

    /// <summary>
    ///  Gets or sets the portbale command connection context wrapper.
    /// </summary>
    public PortableCommandConnectionContextWrapper PortbaleCommandConnectionContextWrapper { get; set; }

    /// <summary>
    /// Gets or sets the portbale command application context wrapper.
    /// </summary>
    public PortableCommandAppContextWrapper PortbaleCommandAppContextWrapper { get; set; }

    /// <summary>
    /// Gets or sets the portable store.
    /// </summary>
    public IPortableStore PortableStore { get; set; }

    /// <summary>
    ///  Gets or sets the exception.
    /// </summary>
    public Action<Exception> Exception { get; set; }
}
