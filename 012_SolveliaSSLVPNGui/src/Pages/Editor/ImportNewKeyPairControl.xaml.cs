/*
 * Code-behind for the key pair import view that attaches clipboard handling to its private,
 * preshared and public key boxes when loaded and detaches it when unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Solvelia.SSLVPN.Gui.Inputs;

namespace Solvelia.SSLVPN.Gui.Pages.Editor;

public partial class ImportNewKeyPairControl: UserControl
{
    public ImportNewKeyPairControl()
    {
        InitializeComponent();
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void UnregisterEvents()
    {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
    }
    
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The null-conditional calls skip any box that is missing from the markup.
        PrivateKeyBox?.AttachClipboardHandling();
        PresharedKeyBox?.AttachClipboardHandling();
        PublicKeyBox?.AttachClipboardHandling();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Both handlers are removed on the first unload, so a later reload of the same instance
        // does not reattach clipboard handling.
        UnregisterEvents();
        
        PrivateKeyBox?.DetachClipboardHandling();
        PresharedKeyBox?.DetachClipboardHandling();
        PublicKeyBox?.DetachClipboardHandling();
    }
}
