namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

using Core.Aggregates;
using Pages;

/// <summary>
/// CommandFactoryWrapper for Homepage-Contextmenu commands
/// </summary>
public class HomePageCommandContexMenuContextWrapper
{
    /// <summary>
    ///  HomePage-ContextMenu Command Constructor
    /// </summary>
    /// <param name="connectionObject">Connectionobject.</param>
    /// <param name="vmBase">VmBase.</param>
    public HomePageCommandContexMenuContextWrapper(
        ConnectionObject connectionObject,
        VmBase vmBase)
    {
        // This pairs one ConnectionObject with a VmBase. Both are stored as given, without null
        // checks, and either can be replaced later through its setter.
        this.ConnectionObject = connectionObject;
        this.VmBase = vmBase;
    }

    /// <summary>
    /// Gets or sets the connection object.
    /// </summary>
    public ConnectionObject ConnectionObject { get; set; }

    /// <summary>
    /// Gets or sets the vm base.
    /// </summary>
    public VmBase VmBase { get; set; }
}
