/*
 * Represents one connection as a selectable row in the multi-export modal and notifies the parent
 * modal whenever its selection is set.
 */
using Solvelia.SSLVPN.Core.Aggregates;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class ExportItemControlVm : VmBase
{
    private readonly MultiExportModalVm _multiExportModalVm;

    private bool _selected;

    public bool Selected
    {
        get => _selected;
        set 
        { 
            _selected = value;
            OnPropertyChanged(nameof(Selected));
            // Runs on every set, even when the value is unchanged, and after the field is updated,
            // so the parent reading Selected gets the new value.
            _multiExportModalVm.SelectionChanged();
        }
    }

    public string ConnectionName => ConnectionObject.Connection.Name;
    public ConnectionObject ConnectionObject { get; }

    public ExportItemControlVm(ConnectionObject connectionObject, MultiExportModalVm multiExportModalVm)
    {
        ConnectionObject = connectionObject;
        _multiExportModalVm = multiExportModalVm;
    }
}
