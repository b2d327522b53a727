/*
 * Imports old VPN connections during migration, passing each item's IsSystemSelected flag on as
 * the import's isAdmin argument. Each item in OldConnections goes through the base class's
 * ImportSingleFileAsync. Failed names are collected and reported together through the exception
 * callback after the loop; otherwise the current admin step view model's OnSuccess runs. Items
 * already marked Migration are skipped, and system-selected connections are imported but neither
 * added to the connection store nor listed as just migrated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Migration
{
    internal class MigrationImportAdminCommand : MigrationImportBaseCommand
    {

        private readonly IConnectionStore _connectionStore;
        private readonly IConnectionHandler _connectionHandler;
        private readonly MigrationStepsControlState _migrationStepsControlState;
        private readonly Action<Exception> _exception;

        /// <summary>
        /// Names of items whose import returned null, each with .ovpn appended; the list is cleared
        /// at the start of every run.
        /// </summary>
        private readonly List<string> _migrationFailedConnections = new List<string>();

        public MigrationImportAdminCommand(IConnectionStore connectionStore, IConnectionHandler connectionHandler, ILoggerFactory logger, MigrationStepsControlState migrationStepsControlState, Action<Exception> exception) : base(connectionStore, connectionHandler, logger, migrationStepsControlState, exception)
        {
            _connectionStore = connectionStore;
            _connectionHandler = connectionHandler;
            _migrationStepsControlState = migrationStepsControlState;
            _exception = exception;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // A null or empty OldConnections throws before any state changes.
            if (OldConnections == null || OldConnections.Count <= 0)
            {
                throw new InvalidOperationException("No old connections where found.");
            }

            // Refreshes the existing connection names the base class uses to keep imported names
            // unique.
            LoadExistingConnections();
            _migrationFailedConnections.Clear();

            foreach (ExistingVpnConnection item in OldConnections)
            {
                // An exception from one item goes to the callback and the loop moves on, so the
                // remaining items are still tried; such items are not added to the failure list.
                try
                {
                    await ImportConnection(item);
                }
                catch (Exception e)
                {
                    _exception.Invoke(e);
                }
            }

            // Failure names are joined with a comma and a space, such as a.ovpn, b.ovpn. The
            // resulting text goes to the callback as an exception instead of being thrown, so
            // ExecuteAsync still completes normally.
            if (_migrationFailedConnections.Count > 0)
            {
                string formattedConnections = string.Join(", ", _migrationFailedConnections);
                var formattedErrorText = ApplicationResourceExtension.GetErrorString(ErrorCode.MIGRATION_CONNECTIONS_COULD_NOT_IMPORT, formattedConnections);
                _exception(new Exception(formattedErrorText));
            }
            else
            {
                (_migrationStepsControlState.CurrentVm as MigrationImportAdminStepControlVm)?.OnSuccess();
            }
        }

        private async Task ImportConnection(ExistingVpnConnection item)
        {
            // Migration is set before the import, so a later run skips this item even if this
            // import fails.
            if (item.Migration) return;
            item.Migration = true;
            item.MigrationEnabled = true;

            Connection? connection = await ImportSingleFileAsync(ImportTypeEnum.Ovpn, item.ConfigPath, item.Name, item.IsSystemSelected);
            // A null result means the base class has already logged and counted the failure; here
            // the item is marked as not imported and not enabled.
            if (connection is null)
            {
                item.Imported = false;
                item.MigrationEnabled = false;
                _migrationFailedConnections.Add(item.Name + ".ovpn");
                return;
            }
            // The item takes the name actually used for the import, which can differ from its old
            // name when that name clashed with an existing connection.
            item.Name = connection.Name;

            // Only connections that are not system-selected are added to the store and recorded as
            // just migrated.
            if (!item.IsSystemSelected)
            {
                await _connectionStore.AddConnectionAsync(connection);
                _migrationStepsControlState.JustMigratedConnections.Add(item);
            }
        }
    }
}
