/*
 * Base view model for the general settings tab, covering startup, minimized startup and migration.
 * Visibility and changeability are left to subclasses. Startup is written through SetStartup,
 * which first registers or unregisters the app with the system startup and only then saves the
 * setting. The other two settings are written directly with SetSettings. Failures are written into
 * SettingsPageState and the error modal is opened. A subscription to
 * ApplicationStore.AppSettingsChanged re-announces the check-box values until Dispose.
 */
using System;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal abstract class GeneralTabControlBaseVm : VmBaseWithSettings
{
	private readonly IAppFunctionsHandler _appFunctionsHandler;

	private readonly ApplicationStore _applicationStore;

	private readonly SettingsPageState _settingsPageState;

	/// <summary>
	/// Navigator that opens the error modal after an error has been written to _settingsPageState.
	/// </summary>
	private readonly INavigator _openErrorModalNavigator;

	public string ToolTipText
	{
		get
		{
			if (!IsPortable)
			{
				return ErrorCode.SETTING_CLOUD_CONTROLLED.GetErrorString();
			}
			return ErrorCode.SETTING_ENCRYPTED.GetErrorString();
		}
	}

	public bool AdminInfoTextVisible => !IsStartupVisible && !IsMinimizedStartupVisible && !IsMigrationVisible;

	public abstract bool IsStartupVisible { get; }

	public abstract bool IsMinimizedStartupVisible { get; }

	public abstract bool IsMigrationEnabled { get; }

	public abstract bool IsMigrationVisible { get; }

	public bool IsCheckedStartup
	{
		get
		{
			return Settings.Startup;
		}
		set
		{
			SetStartup(value);
		}
	}

	public bool IsCheckedMinimizedStartup
	{
		get
		{
			return Settings.MinimizedStartup;
		}
		set
		{
			SetSettings(ExceptionCallback, ("MinimizedStartup", value));
		}
	}

	public bool IsCheckedMigration
	{
		get
		{
			return Settings.Migration;
		}
		set
		{
			SetSettings(ExceptionCallback, ("Migration", value));
		}
	}

	/// <summary>
	/// The settings block is hidden on portable installs.
	/// </summary>
	public bool ShowSettings => !IsPortable;

	public abstract bool IsStartupChangable { get; }

	public abstract bool IsMinimizedStartupChangable { get; }

	public abstract bool IsMigrationChangable { get; }

	public double StartupOpacity
	{
		get
		{
			if (!IsStartupVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double MinimizedStartupOpacity
	{
		get
		{
			if (!IsMinimizedStartupVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double MigrationOpacity
	{
		get
		{
			if (!IsMigrationVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	protected GeneralTabControlBaseVm(IAppFunctionsHandler appFunctionsHandler, IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, SettingsPageState settingsPageState, INavigator openErrorModalNavigator)
		: base(appSettingsHandler, applicationStore)
	{
		_appFunctionsHandler = appFunctionsHandler;
		_applicationStore = applicationStore;
		_settingsPageState = settingsPageState;
		_openErrorModalNavigator = openErrorModalNavigator;
		RegisterEvents();
	}

	private void RegisterEvents()
	{
		_applicationStore.AppSettingsChanged += OnAppSettingsChanged;
	}

	private void UnregisterEvents()
	{
		_applicationStore.AppSettingsChanged -= OnAppSettingsChanged;
	}

	private void OnAppSettingsChanged()
	{
		OnPropertyChanged("IsCheckedStartup");
		OnPropertyChanged("IsCheckedMinimizedStartup");
		OnPropertyChanged("IsCheckedMigration");
	}

	/// <summary>
	/// The error is stored before Navigate so the modal can show the message. Being async void,
	/// exceptions thrown here are not returned to the caller of SetSettings.
	/// </summary>
	protected async void ExceptionCallback(Exception ex)
	{
		await _settingsPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
		_openErrorModalNavigator.Navigate();
	}

	/// <summary>
	/// The startup setting is saved only after RegisterInStartupAsync succeeds. If registration
	/// throws, the stored value stays unchanged and the error modal opens with the exception
	/// message.
	/// </summary>
	private async void SetStartup(bool isChecked)
	{
		try
		{
			await _appFunctionsHandler.RegisterInStartupAsync(isChecked);
			SetSettings(ExceptionCallback, ("Startup", isChecked));
		}
		catch (Exception e)
		{
			await _settingsPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, e.Message);
			_openErrorModalNavigator.Navigate();
		}
	}

	public override void Dispose()
	{
		// Detaches the settings-change handler before base cleanup.
		UnregisterEvents();
		base.Dispose();
	}
}
