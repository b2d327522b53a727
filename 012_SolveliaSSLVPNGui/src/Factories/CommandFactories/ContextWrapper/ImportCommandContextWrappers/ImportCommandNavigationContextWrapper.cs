namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportCommandContextWrappers;

using Core.Aggregates;
using Navigators;

/// <summary>
/// ImportCommand-Navigation-Context-Wrapper
/// </summary>
internal class ImportCommandNavigationContextWrapper
{
    /// <summary>
    /// Constructor ImportCommand-Navigation-Context-Wrapper
    /// </summary>
    /// <param name="multiImportSuccessNavigator">Multiimportsuccess-link.</param>
    /// <param name="multiImportErrorNavigator">MultiimportError-link.</param>
    public ImportCommandNavigationContextWrapper(
        IParameterNavigator<ImportObject> multiImportSuccessNavigator,
        IParameterNavigator<ImportObject> multiImportErrorNavigator)
    {
        // The success and error navigators share the type IParameterNavigator<ImportObject>, so a
        // swapped call still compiles and sends import results to the wrong modal. Keep success
        // first and error second.
        this.MultiImportSuccessNavigator = multiImportSuccessNavigator;
        this.MultiImportErrorNavigator = multiImportErrorNavigator;
    }

    /// <summary>
    /// Gets or sets the MultiImportSuccessNavigator.
    /// </summary>
    public IParameterNavigator<ImportObject> MultiImportSuccessNavigator { get; set; }

    /// <summary>
    /// Gets or sets the MultiImportErrorNavigator.
    /// </summary>
    public IParameterNavigator<ImportObject> MultiImportErrorNavigator { get; set; }
}
