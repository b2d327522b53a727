/*
 * View model for the connections settings tab, covering minimize, multiple connections and
 * block-shutdown. Each setting has a visibility flag from the profile, a check-box value read from
 * Settings and written through SetSettings, a changeability flag and an opacity. It listens to
 * ApplicationStore.AppSettingsChanged to re-announce the three check-box values, and Dispose
 * detaches that listener.
 */
using System;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class ConnectionsTabControlVm : VmBaseWithSettings
{
	private readonly ApplicationStore _applicationStore;

	/// <summary>
	/// True only when the profile fixes all three settings, none of them being Custom.
	/// </summary>
	public bool AdminInfoTextVisible => !IsMinimizeVisible && !IsMultiConnectionVisible && !IsBlockShutdownVisible;

	/// <summary>
	/// A missing profile counts as Custom, so the setting is shown as editable.
	/// </summary>
	public bool IsMinimizeVisible => ProfileSettings == null || ProfileSettings.Minimize == SettingsType.Custom;

	public bool IsCheckedMinimize
	{
		get
		{
			return Settings.Minimize;
		}
		set
		{
			SetSettings(ExceptionCallback, ("Minimize", value));
		}
	}

	public bool IsMultiConnectionVisible => ProfileSettings == null || ProfileSettings.AllowMultiConnections == SettingsType.Custom;

	public bool IsCheckedMultiConnection
	{
		get
		{
			return Settings.AllowMultiConnections;
		}
		set
		{
			SetSettings(ExceptionCallback, ("AllowMultiConnections", value));
		}
	}

	public bool IsBlockShutdownVisible => ProfileSettings == null || ProfileSettings.BlockShutdown == SettingsType.Custom;

	public bool IsCheckedBlockShutdown
	{
		get
		{
			return Settings.BlockShutdown;
		}
		set
		{
			SetSettings(ExceptionCallback, ("BlockShutdown", value));
		}
	}

	/// <summary>
	/// Unlike the appearance and general tabs, this tab always uses the cloud-controlled message,
	/// portable or not.
	/// </summary>
	public string ToolTipText => ErrorCode.SETTING_CLOUD_CONTROLLED.GetErrorString();

	public bool IsMinimizeChangable => !IsMinimizeVisible;

	public bool IsMultiConnectionChangable => !IsMultiConnectionVisible;

	public bool IsBlockShutdownChangable => !IsBlockShutdownVisible;

	/// <summary>
	/// 0.5 when the profile fixes Minimize and 1.0 otherwise. The next two opacity properties apply
	/// the same rule to their own settings.
	/// </summary>
	public double MinimizeOpacity
	{
		get
		{
			if (!IsMinimizeVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double MultiConnectionOpacity
	{
		get
		{
			if (!IsMultiConnectionVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double BlockShutdownOpacity
	{
		get
		{
			if (!IsBlockShutdownVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public ConnectionsTabControlVm(IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore)
		: base(appSettingsHandler, applicationStore)
	{
		_applicationStore = applicationStore;
		RegisterEvents();
	}

	private void RegisterEvents()
	{
		_applicationStore.AppSettingsChanged += OnAppSettingsChanged;
	}

	public void UnregisterEvents()
	{
		_applicationStore.AppSettingsChanged -= OnAppSettingsChanged;
	}

	/// <summary>
	/// Only the check-box values are re-announced, and the visibility and opacity properties are
	/// not refreshed here.
	/// </summary>
	private void OnAppSettingsChanged()
	{
		OnPropertyChanged("IsCheckedMultiConnection");
		OnPropertyChanged("IsCheckedMinimize");
		OnPropertyChanged("IsCheckedBlockShutdown");
	}

	/// <summary>
	/// Failures passed in by SetSettings are not acted on here.
	/// </summary>
	private void ExceptionCallback(Exception exception)
	{
	}

	public override void Dispose()
	{
		UnregisterEvents();
		base.Dispose();
	}
}
