using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Updates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Layouts;

/// <summary>
/// The narrow window at the bottom right: the same parts as the main layout, the menu folded
/// away.
/// </summary>
internal class CollapsedLayoutVm : LayoutVmBase
{
    public CollapsedLayoutVm(ApplicationStore applicationStore, HeaderControlVm header, LeftMenuControlVm leftMenu, VmBase content, Func<UpdateAvaliableControlVm> createUpdateAvaliableControlVm)
        : base(applicationStore, header, leftMenu, content, createUpdateAvaliableControlVm)
    {
    }
}
