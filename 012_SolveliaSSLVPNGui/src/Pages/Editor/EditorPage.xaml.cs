/*
 * Hosts the editor page for one connection: the view model shows that connection's edit content,
 * the modal currently held in the shared editor page state, and a command that closes the page.
 * The constructor subscribes to the state's modal-change event and re-raises change notifications
 * for CurrentModalVm and IsModalOpen so bindings refresh. Dispose removes the subscription again.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

public partial class EditorPage : UserControl
{
    public EditorPage()
    {
        InitializeComponent();
    }
}

internal class EditorPageVm : VmBase
{
    private readonly EditorPageState _editorPageState;
    private readonly Core.Aggregates.ConnectionObject _connectionObject;
    private readonly Func<Core.Aggregates.ConnectionObject, SslVpnEditContentControlVm> _sslVpnEditContentControlVm;

    public EditorPageVm(EditorStateContextWrapper editorStateContextWrapper, Func<Core.Aggregates.ConnectionObject, SslVpnEditContentControlVm> sslVpnEditContentControlVm, CreateCommand navigateHomePageCommand)
    {
        _editorPageState = editorStateContextWrapper.EditorPageState;
        _connectionObject = editorStateContextWrapper.ConnectionObject;
        _sslVpnEditContentControlVm = sslVpnEditContentControlVm;
        CloseCommand = navigateHomePageCommand.Invoke();
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        _editorPageState.CurrentModalChanged += OnCurrentModalChanged;
    }
    
    private void UnregisterEvents()
    {
        _editorPageState.CurrentModalChanged -= OnCurrentModalChanged;
    }
    
    private void OnCurrentModalChanged()
    {
        // Both properties read the same state value, so both must be re-raised together, or
        // IsModalOpen would go stale.
        OnPropertyChanged(nameof(CurrentModalVm));
        OnPropertyChanged(nameof(IsModalOpen));
    }
    
    /// <summary>
    /// The factory runs on every read, so each binding read produces a new content view model for
    /// the same connection.
    /// </summary>
    public VmBase ContentVm => _sslVpnEditContentControlVm(_connectionObject);
    
    public VmBase? CurrentModalVm => _editorPageState.CurrentModal;
    
    public bool IsModalOpen => _editorPageState.CurrentModal is not null;

    public string ConnectionName => _connectionObject.Connection.Name;
    
    public ICommand CloseCommand { get; }
    
    #region IDisposable implementation

    public override void Dispose()
    {
        // The state's event keeps a reference to this view model until it is unsubscribed, so the
        // unsubscribe must happen before base disposal.
        UnregisterEvents();
        base.Dispose();
    }

    #endregion
}
