namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
/// ExportCommand Context-Wrapper
/// </summary>
public class EditorCommandContextExportContextWrapper
{
    /// <summary>
    /// Constructor ExportCommand Context-Wrapper
    /// </summary>
    /// <param name="mainLayoutNavigator">MainLayoutNavigation-Link</param>
    /// <param name="openPinModalNavigator">OpenPinModalNavigation-Link</param>
    public EditorCommandContextExportContextWrapper(INavigator mainLayoutNavigator, IParameterNavigator<ConnectionObject> openPinModalNavigator)
    {
        // This holds the main layout navigator and a pin modal navigator parameterised by
        // ConnectionObject. Their types differ, so a swapped call does not compile.
        this.MainLayoutNavigator = mainLayoutNavigator;
        this.OpenPinModalNavigator = openPinModalNavigator;
    }

    /// <summary>
    /// Gets or sets the main layout navigator.
    /// </summary>
    public INavigator MainLayoutNavigator { get; set; }

    /// <summary>
    /// Gets or sets the open pin modal navigator.
    /// </summary>
    public IParameterNavigator<ConnectionObject> OpenPinModalNavigator { get; set; }
}
