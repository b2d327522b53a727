/*
 * Imports old VPN connections during migration as non-admin connections. After checking that
 * OldConnections has items, it clears its failure list, refreshes the existing names in the base
 * class, and imports each item through ImportSingleFileAsync with isAdmin set to false. Every
 * successful connection is added to the connection store. Failed names are reported together
 * through the exception callback after the loop; when there are none, the current step view
 * model's OnSuccess runs if it is the import step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Migration.Steps;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Migration
{
    internal class MigrationImportCommand : MigrationImportBaseCommand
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

        public MigrationImportCommand(IConnectionStore connectionStore, IConnectionHandler connectionHandler, ILoggerFactory logger, MigrationStepsControlState migrationStepsControlState, Action<Exception> exception) : base(connectionStore, connectionHandler, logger, migrationStepsControlState, exception)
        {
            _connectionStore = connectionStore;
            _connectionHandler = connectionHandler;
            _migrationStepsControlState = migrationStepsControlState;
            _exception = exception;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // A null or empty OldConnections throws before the failure list or any item is
            // touched.
            if (OldConnections is null || OldConnections.Count <= 0)
            {
                throw new InvalidOperationException("No old connections where found.");
            }

            _migrationFailedConnections.Clear();

            // Reloads the existing names so each run checks for clashes against the store's
            // current connections.
            LoadExistingConnections();

            foreach (ExistingVpnConnection item in OldConnections)
            {
                try
                {
                    await ImportConnection(item);
                }
                catch (Exception e)
                {
                    // Exceptions from an item, such as a failing store add, go to the callback and
                    // the loop continues; those items do not appear in the failure list.
                    _exception(e);
                }
            }

            if (_migrationFailedConnections.Count > 0)
            {
                string formattedConnections = string.Join(", ", _migrationFailedConnections);
                string formattedErrorText = ApplicationResourceExtension.GetErrorString(ErrorCode.MIGRATION_CONNECTIONS_COULD_NOT_IMPORT, formattedConnections);
                // The combined failure text is passed to the callback rather than thrown, so the
                // method still returns normally.
                _exception(new Exception(formattedErrorText));
            }
            else
            {
                (_migrationStepsControlState.CurrentVm as MigrationImportStepControlVm)?.OnSuccess();
            }
        }

        private async Task ImportConnection(ExistingVpnConnection item)
        {
            // Unlike the admin variant, items already marked Migration are imported again. The
            // flag is set before importing and stays set even when the import fails.
            item.Migration = true;

            // isAdmin is always false here, regardless of the item's IsSystemSelected flag.
            Connection? connection = await ImportSingleFileAsync(ImportTypeEnum.Ovpn, item.ConfigPath, item.Name, false);
            // A null result means the base class already logged and counted the failure; the item
            // is marked not imported and not enabled, and its name plus .ovpn joins the failure
            // list.
            if (connection is null)
            {
                item.Imported = false;
                item.MigrationEnabled = false;
                _migrationFailedConnections.Add(item.Name + ".ovpn");
                return;
            }
            if (connection is not null)
            {
                // MigrationEnabled is set only after the store add returns, so an add that throws
                // leaves the flag as it was and keeps the item off the just-migrated list.
                item.Name = connection.Name;
                await _connectionStore.AddConnectionAsync(connection);
                item.MigrationEnabled = true;
                _migrationStepsControlState.JustMigratedConnections.Add(item);
            }
        }
    }
}
