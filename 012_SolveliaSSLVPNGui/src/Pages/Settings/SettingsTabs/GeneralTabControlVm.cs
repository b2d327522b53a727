/*
 * General tab view model for regular installs, where each setting's visibility comes from the
 * profile (no profile or Custom means visible). Migration is enabled only on non-portable
 * installs.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.SettingsContextWrappers;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class GeneralTabControlVm : GeneralTabControlBaseVm
{
	public override bool IsStartupVisible => ProfileSettings == null || ProfileSettings.Startup == SettingsType.Custom;

	public override bool IsMinimizedStartupVisible => ProfileSettings == null || ProfileSettings.MinimizedStartup == SettingsType.Custom;

	/// <summary>
	/// Tied to the install type, not to the profile.
	/// </summary>
	public override bool IsMigrationEnabled => !IsPortable;

	public override bool IsMigrationVisible => ProfileSettings == null || ProfileSettings.Migration == SettingsType.Custom;

	public override bool IsStartupChangable => !IsStartupVisible;

	public override bool IsMinimizedStartupChangable => !IsMinimizedStartupVisible;

	public override bool IsMigrationChangable => !IsMigrationVisible;

	/// <summary>
	/// Takes the error state and the error-modal navigator from one wrapper object and hands them
	/// to the base.
	/// </summary>
	public GeneralTabControlVm(IAppFunctionsHandler appFunctionsHandler, IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, SettingsPageStateContextWrapper settingsPageStateContextWrapper)
		: base(appFunctionsHandler, appSettingsHandler, applicationStore, settingsPageStateContextWrapper.SettingsPageState, settingsPageStateContextWrapper.OpenErrorModalNavigator)
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
