using System.Threading.Tasks;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Provides extension methods for the application functionality.
/// </summary>
public static class ApplicationExtension
{
	/// <summary>
	/// Asynchronously calculates the position to display a window centered on the screen.
	/// </summary>
	/// <param name="window">The window to be centered.</param>
	/// <returns>A task representing the asynchronous operation.</returns>
	public static Task CalculateCenteredWindowAsync(this Window window)
	{
		// This uses the primary screen size in device-independent units. A window whose Width is
		// still NaN, before layout has set it, gives NaN positions. Example: a 1920 by 1080 screen
		// and a 400 by 300 window give Left 760 and Top 390.
		window.Left = (SystemParameters.PrimaryScreenWidth - window.Width) / 2.0;
		window.Top = (SystemParameters.PrimaryScreenHeight - window.Height) / 2.0;
		// The work runs synchronously; the task exists only so callers can await it.
		return Task.CompletedTask;
	}

	/// <summary>
	/// Asynchronously calculates the position to display a window positioned to the right and bottom of the screen.
	/// </summary>
	/// <param name="window">The window to be positioned.</param>
	/// <returns>A task representing the asynchronous operation.</returns>
	public static Task CalculateRightBottomWindowAsync(this Window window)
	{
		// WorkArea excludes the taskbar, so the window sits just above it when the taskbar is at
		// the bottom. Width and Height are used without WorkArea.Left or Top, which assumes the
		// work area starts at zero. Example: a 1920 by 1040 work area and a 300 by 200 window give
		// Left 1620 and Top 840.
		window.Left = SystemParameters.WorkArea.Width - window.Width;
		window.Top = SystemParameters.WorkArea.Height - window.Height;
		return Task.CompletedTask;
	}
}
