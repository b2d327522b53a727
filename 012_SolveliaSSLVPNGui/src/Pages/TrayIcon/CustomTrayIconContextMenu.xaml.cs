/*
 * Hides this tray context-menu window when it loses focus or when its view model reports an
 * executed command. Each activation subscribes to that report and places the window, and
 * deactivation unsubscribes and clears the placement flag.
 */
using Solvelia.SSLVPN.Gui.Extensions;
using System;
using System.Windows;

namespace Solvelia.SSLVPN.Gui.Pages.TrayIcon;

public partial class CustomTrayIconContextMenu : Window
{
	private bool _setPosition;

	public CustomTrayIconContextMenu()
	{
		InitializeComponent();
		Loaded += OnLoaded;
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		Loaded -= OnLoaded;
		Activated += OnActivated;
		Deactivated += OnDeactivated;
		ActivateWindow();
	}

	private void OnCommandExecutedAction()
	{
		if (IsVisible)
		{
			Hide();
		}
	}

	private void ActivateWindow()
	{
		if (DataContext is CustomTrayIconContextMenuVm { } vm)
		{
			vm.CommandExecutedAction += OnCommandExecutedAction;
		}
		// The menu is placed only once per activation cycle, until deactivation resets the flag.
		if (_setPosition) return;

		TrayIconMenuExtension.CalculateAndSetMenuPosition(this);
		_setPosition = true;
	}

	private void OnActivated(object sender, EventArgs e)
	{
		ActivateWindow();
	}

	private void OnDeactivated(object sender, EventArgs e)
	{
		if (DataContext is CustomTrayIconContextMenuVm { } vm)
		{
			vm.CommandExecutedAction -= OnCommandExecutedAction;
		}
		// This lets the next activation recalculate the position.
		_setPosition = false;
		if (IsVisible)
		{
			Hide();
		}
	}
}
