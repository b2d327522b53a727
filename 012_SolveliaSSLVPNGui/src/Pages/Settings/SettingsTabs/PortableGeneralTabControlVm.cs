/*
 * General tab view model for portable installs. Startup is always shown, minimized startup depends
 * on portable-store encryption, and migration is always disabled and hidden.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.SettingsContextWrappers;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class PortableGeneralTabControlVm : GeneralTabControlBaseVm
{
	public readonly IPortableStore _portableStore;

	/// <summary>
	/// Constant true, so IsStartupChangable is always false and StartupOpacity is always 1.0.
	/// </summary>
	public override bool IsStartupVisible => true;

	/// <summary>
	/// Hidden when the portable store is encrypted.
	/// </summary>
	public override bool IsMinimizedStartupVisible => !_portableStore.IsEncrypted;

	public override bool IsMigrationEnabled => false;

	/// <summary>
	/// Constant false, which makes MigrationOpacity 0.5 and IsMigrationChangable true.
	/// </summary>
	public override bool IsMigrationVisible => false;

	public override bool IsStartupChangable => !IsStartupVisible;

	public override bool IsMinimizedStartupChangable => !IsMinimizedStartupVisible;

	public override bool IsMigrationChangable => !IsMigrationVisible;

	public PortableGeneralTabControlVm(IPortableStore portableStore, IAppFunctionsHandler appFunctionsHandler, IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, SettingsPageStateContextWrapper settingsPageStateContextWrapper)
		: base(appFunctionsHandler, appSettingsHandler, applicationStore, settingsPageStateContextWrapper.SettingsPageState, settingsPageStateContextWrapper.OpenErrorModalNavigator)
	{
		_portableStore = portableStore;
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
