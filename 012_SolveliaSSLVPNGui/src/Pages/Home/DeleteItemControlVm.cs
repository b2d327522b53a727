/*
 * Wraps one connection as a selectable row in a multi-delete list. It blocks selection of
 * connected or connecting entries and notifies the parent MultiDeleteModalVm after every selection
 * attempt.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Enumerations.Connection;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class DeleteItemControlVm : VmBase
{
    #region Properties

    private readonly MultiDeleteModalVm _multiDeleteModalVm;

    public ConnectionObject ConnectionObject { get; }

    public string ConnectionName => ConnectionObject.Connection.Name;

    public bool CanBeSelected => ConnectionObject.Connection.Status is not ConnectionStatus.Connected and not ConnectionStatus.Connecting;

    private bool _selected;
    public bool Selected
    {
        get => _selected;
        set
        {
            // This prevents deletion of active or connecting connection.
            if (CanBeSelected == false)
            {
                // Forced to false but still notified, so a bound check box that was toggled on
                // reverts, and the parent still hears of the attempt.
                _selected = false;
                OnPropertyChanged(nameof(Selected));
                _multiDeleteModalVm.SelectionChanged();
                return;
            }

            _selected = value;
            OnPropertyChanged(nameof(Selected));
            _multiDeleteModalVm.SelectionChanged();
        }
    }
    #endregion Properties

    #region Constructor

    public DeleteItemControlVm(ConnectionObject connectionObject,
                               MultiDeleteModalVm multiExportModalVm)
    {
        ConnectionObject = connectionObject;
        _multiDeleteModalVm = multiExportModalVm;
    }
    #endregion
}
