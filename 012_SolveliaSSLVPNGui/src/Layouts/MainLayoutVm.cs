using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// The full size window: header, left menu, the page and the update banner.
/// </summary>
internal class MainLayoutVm : LayoutVmBase
{
    public MainLayoutVm(ApplicationStore applicationStore, HeaderControlVm header, LeftMenuControlVm leftMenu, VmBase content, Func<UpdateAvaliableControlVm> createUpdateAvaliableControlVm)
        : base(applicationStore, header, leftMenu, content, createUpdateAvaliableControlVm)
    {
    }
}
