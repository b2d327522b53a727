/*
 * Code-behind for a password entry box that checks the box when it loses focus and turns its
 * border red when empty or green when something was typed. Rendering is the point where the event
 * handlers are hooked up and focus is moved into the box. Loading attaches clipboard handling to
 * the box. Unloading removes all three handlers and detaches that clipboard handling again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Inputs;

namespace Solvelia.SSLVPN.Gui.Pages.Portable;

public partial class AppPasswordModal : UserControl
{
	/// <summary>
	/// Resource key looked up for the border colour when the password is empty.
	/// </summary>
	private const string SP_RED = "SolveliaRedBrush";

	/// <summary>
	/// Resource key looked up for the border colour once a password has been entered.
	/// </summary>
	private const string CONNECT_GREEN = "Connected";

	private void RegisterEvents()
	{
		base.Loaded += OnLoaded;
		PasswordInput.LostFocus += OnPasswordInputLostFocus;
		base.Unloaded += OnUnloaded;
	}

	private void UnregisterEvents()
	{
		base.Loaded -= OnLoaded;
		PasswordInput.LostFocus -= OnPasswordInputLostFocus;
		base.Unloaded -= OnUnloaded;
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		PasswordBox passwordInput = PasswordInput;
		if (passwordInput != null)
		{
			ClipboardAwareness.AttachClipboardHandling(passwordInput);
		}
	}

	/// <summary>
	/// Undoes both RegisterEvents and the clipboard hookup from OnLoaded, so the control holds no
	/// handlers after it leaves the tree.
	/// </summary>
	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		UnregisterEvents();
		PasswordBox passwordInput = PasswordInput;
		if (passwordInput != null)
		{
			ClipboardAwareness.DetachClipboardHandling(passwordInput);
		}
	}

	public AppPasswordModal()
	{
		InitializeComponent();
	}

	private void OnPasswordInputLostFocus(object sender, RoutedEventArgs e)
	{
		// Reads the SecurePassword length so that no plain-text copy of the password is made just
		// to test for emptiness.
		if (PasswordInput.SecurePassword.Length == 0)
		{
			PasswordInput.BorderBrush = new SolidColorBrush(ColorsExtension.ConvertToColor(ApplicationResourceExtension.GetHexColor(SP_RED), true));
		}
		else
		{
			PasswordInput.BorderBrush = new SolidColorBrush(ColorsExtension.ConvertToColor(ApplicationResourceExtension.GetHexColor(CONNECT_GREEN), false));
		}
	}

	protected override void OnRender(DrawingContext drawingContext)
	{
		base.OnRender(drawingContext);
		// Handlers are hooked here rather than in the constructor, and focus is placed in the box
		// so the user can type at once.
		RegisterEvents();
		PasswordInput.Focus();
	}
}
