using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// The migration and portable first start window: its own header and the page, no menu.
/// </summary>
internal class MigrationLayoutVm : VmBase
{
    public MigrationHeaderControlVm Header { get; }

    public VmBase Content { get; }

    public MigrationLayoutVm(MigrationHeaderControlVm header, VmBase content)
    {
        Header = header;
        Content = content;
    }

    public override void Dispose()
    {
        Header.Dispose();
        Content.Dispose();
        base.Dispose();
    }
}
