/*
 * Plain holders that bundle what the Editor view models need: one pairs the two navigation command
 * values, the other pairs the editor page state with the connection being edited. Fields are
 * public and writable, and the constructors assign their arguments without checks, so any of them
 * can be null or replaced later.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;

internal class EditorNavigationContextWrapper
{
    public CreateCommand<ConnectionObject> NavigateImportNewCertificateCommand;
    public CreateCommand<ConnectionObject> NavigateKeyPairControlCommand;

    public EditorNavigationContextWrapper(CreateCommand<ConnectionObject> importNewCertificateCommand, CreateCommand<ConnectionObject> keyPairControlCommand)
    {
        NavigateImportNewCertificateCommand = importNewCertificateCommand;
        NavigateKeyPairControlCommand = keyPairControlCommand;
    }
}

internal class EditorStateContextWrapper
{
    public EditorPageState EditorPageState;
    public ConnectionObject ConnectionObject;

    public EditorStateContextWrapper(EditorPageState editorPageState, ConnectionObject connectionObject)
    {
        EditorPageState = editorPageState;
        ConnectionObject = connectionObject;
    }
}
