/*
 * Appearance tab view model for portable installs, where start-minimal GUI visibility depends on
 * whether the portable store is encrypted rather than on a profile.
 */
using System;
using System.Collections.Generic;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class PortableAppearanceTabControlVm : AppearanceTabControlBaseVm
{
	private readonly IPortableStore _portableStore;

	/// <summary>
	/// Hidden, and therefore marked changeable with opacity 0.5, when the portable store is
	/// encrypted.
	/// </summary>
	public override bool IsStartMinimalGuiVisible => !_portableStore.IsEncrypted;

	public PortableAppearanceTabControlVm(IPortableStore portableStore, IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, Func<IList<string>> createLanguageList)
		: base(appSettingsHandler, applicationStore, createLanguageList)
	{
		_portableStore = portableStore;
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
