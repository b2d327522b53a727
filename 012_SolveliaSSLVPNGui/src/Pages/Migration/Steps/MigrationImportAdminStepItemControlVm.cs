/*
 * Represents one old VPN connection in the admin import list and maps flags on its
 * ExistingVpnConnection to display states: loading, success, failure or information. It listens to
 * the connection's PropertyChanged and to the store's ConnectionAdded, and an added connection
 * with the same name marks this one as imported. Setting the selection writes through to the
 * model's IsSystemSelected and notifies the parent list. Selection is switched off once the item
 * has either succeeded or failed. Dispose detaches both handlers.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    internal class MigrationImportAdminStepItemControlVm : VmBase
    {
        #region Private member
        private readonly IConnectionStore _connectionStore;

        private readonly MigrationImportAdminStepControlVm _migrationImportAdminStepControlVm;
        private bool _selected;

        private readonly ExistingVpnConnection _existingVpnConnection;

        #endregion

        #region Public member

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;

                OnPropertyChanged(nameof(Selected));

                _migrationImportAdminStepControlVm.SelectionChanged();

                // Stored on the model, so a later item built for the same connection restores the
                // selection in CheckSelection.
                _existingVpnConnection.IsSystemSelected = value;
            }
        }

        public string ConnectionName => _existingVpnConnection.Name;

        public bool ImportSuccess => _existingVpnConnection is { Imported: true };

        /// <summary>
        /// Exactly the flag combination that CannotImport sets.
        /// </summary>
        public bool ImportFailed => _existingVpnConnection is { Imported: false, MigrationEnabled: false, Migration: true };

        public bool ImportInformation => !_existingVpnConnection.Migration;
        /// <summary>
        /// For example, MigrationEnabled true with Imported false shows loading; once
        /// ConnectionAdded sets Imported true and MigrationEnabled false, the item shows success
        /// instead.
        /// </summary>
        public bool IsLoading => _existingVpnConnection is { MigrationEnabled: true, Imported: false };

        public bool SelectionEnabled { get => _selectionEnabled; set { _selectionEnabled = value; OnPropertyChanged(nameof(SelectionEnabled)); } }

        private bool _selectionEnabled = true;
        #endregion

        #region Constructor

        public MigrationImportAdminStepItemControlVm(
            IConnectionStore connectionStore,
            MigrationImportAdminStepControlVm migrationImportAdminStepControlVm,
            ExistingVpnConnection existingVpnConnection)
        {
            _connectionStore = connectionStore;

            _migrationImportAdminStepControlVm = migrationImportAdminStepControlVm;

            _existingVpnConnection = existingVpnConnection;

            RegisterEvents();

            // Run at construction so items for connections that are already imported, failed or
            // previously selected start in the matching state.
            CheckSelection();
        }
        #endregion

        #region Public methods
        public void CannotImport()
        {
            _existingVpnConnection.MigrationEnabled = false;
            _existingVpnConnection.Migration = true;
            _existingVpnConnection.Imported = false;

            // The parameterless overload raises every derived status property.
            OnPropertyChanged();

            CheckSelection();
        }

        #endregion

        #region Private methods

        private void RegisterEvents()
        {
            _connectionStore.ConnectionAdded += OnConnectionAdded;

            _existingVpnConnection.PropertyChanged += OnPropertyChanged;
        }

        private void UnregisterEvents()
        {
            _connectionStore.ConnectionAdded -= OnConnectionAdded;

            _existingVpnConnection.PropertyChanged -= OnPropertyChanged;
        }

        private Task OnConnectionAdded(ConnectionObject connectionObject)
        {
            // Matches by name only, using an ordinal, case-sensitive comparison.
            if (connectionObject.Connection.Name.Equals(ConnectionName, StringComparison.Ordinal))
            {
                _existingVpnConnection.Imported = true;
                _existingVpnConnection.MigrationEnabled = false;

                OnPropertyChanged();

                // With Imported now true, ImportSuccess holds and the item stops accepting
                // selection.
                if (ImportFailed || ImportSuccess)
                {
                    SelectionEnabled = false;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Any change on the model raises all derived properties again, whatever property name it
        /// reports.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged();

        private void OnPropertyChanged()
        {
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(ImportInformation));
            OnPropertyChanged(nameof(ImportSuccess));
            OnPropertyChanged(nameof(ImportFailed));
            OnPropertyChanged(nameof(ConnectionName));
        }

        private void CheckSelection()
        {
            if (ImportFailed || ImportSuccess)
            {
                SelectionEnabled = false;
            }

            // Restores a selection kept on the model; setting Selected also notifies the parent,
            // which has already been assigned at this point.
            if (_existingVpnConnection.IsSystemSelected)
            {
                Selected = true;
            }

        }
        public override void Dispose()
        {
            // Detaches from the store and the model, so neither keeps delivering events to this
            // item after disposal.
            UnregisterEvents();

            base.Dispose();
        }
        #endregion
    }
}
