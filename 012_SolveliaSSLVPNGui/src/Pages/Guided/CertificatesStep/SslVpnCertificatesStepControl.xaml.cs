/*
 * Code-behind for the certificates step view; it only builds the layout declared in its XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.CertificatesStep;

/// <summary>
/// Interaction logic for SslVpnCertificatesStepControl.xaml
/// </summary>
public partial class SslVpnCertificatesStepControl : UserControl
{
    #region Constructor
    public SslVpnCertificatesStepControl()
    {
        InitializeComponent();
    }
    #endregion
}
