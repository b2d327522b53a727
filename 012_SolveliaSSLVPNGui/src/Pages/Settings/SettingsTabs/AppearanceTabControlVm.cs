/*
 * Appearance tab view model for regular installs, where the profile's StartMinimalGui entry
 * decides visibility in the same way the base class decides it for the other settings.
 */
using System;
using System.Collections.Generic;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class AppearanceTabControlVm : AppearanceTabControlBaseVm
{
	/// <summary>
	/// Visible when no profile is loaded or when the profile marks StartMinimalGui as Custom.
	/// </summary>
	public override bool IsStartMinimalGuiVisible => ProfileSettings == null || ProfileSettings.StartMinimalGui == SettingsType.Custom;

	public AppearanceTabControlVm(IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, Func<IList<string>> createLanguageList)
		: base(appSettingsHandler, applicationStore, createLanguageList)
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
