/*
 * Code-behind for the certificate import view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

public partial class ImportNewCertificatesControl : UserControl
{
    public ImportNewCertificatesControl()
    {
        InitializeComponent();
    }
}
