/*
 * Main enrollment window; Init captures its native handle for ConsolePositionHandler and only
 * yields a real handle after Show, since the handle is zero before then.
 */
using System.Runtime.Versioning;
using System.Windows.Interop;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Views
{
    [SupportedOSPlatform("windows")]
    public partial class MainWindow : System.Windows.Window
    {
        public nint WpfHandle;

        public MainWindow()
        {
            InitializeComponent();
        }

        public void Init()
        {
            WpfHandle = new WindowInteropHelper(this).Handle;
        }
    }
}
