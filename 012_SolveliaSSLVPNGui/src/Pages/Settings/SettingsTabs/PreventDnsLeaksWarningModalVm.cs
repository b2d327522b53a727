/*
 * View model for the DNS-leak warning modal, which exposes two commands, one to close and one to
 * close and apply.
 */
using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Modals;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal class PreventDnsLeaksWarningModalVm : VmModalBase
{
	private readonly StateBase _stateBase;

	public ICommand CloseCommand { get; }

	public ICommand CloseAndApplyCommand { get; }

	public PreventDnsLeaksWarningModalVm(StateBase stateBase, CreateCommand closeAndApplyCommand, CreateCommand closeCommand)
		: base(stateBase)
	{
		_stateBase = stateBase;
		// Each command is produced by calling the factory delegate once, at construction.
		CloseAndApplyCommand = closeAndApplyCommand();
		CloseCommand = closeCommand();
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
