/*
 * Builds the summary rows for a new SSL VPN connection by reflecting over the public properties of
 * the OVPNConfig held in shared state. Initialize runs from the constructor without being awaited,
 * and any failure goes to the error modal. Each property passes AddPropertyAsync's filters before
 * becoming a name/value row: ignored names, null values, and empty, "0" or "False" text are
 * skipped. RemoteServers expands into one row per server, and certificate or TLS key paths are
 * shortened. The list is kept ordered by name, and SubmitCommand reports its own failures through
 * ExceptionCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep
{
    internal class SslVpnSummaryStepControlVm : VmBaseWithConnections
    {
        private readonly GuidedPageState _guidedPageState;
        private readonly GuidedStepsControlState _guidedStepsControlState;
        private readonly INavigator _openModalNavigator;
        /// <summary>
        /// Property names taken from the context wrapper that never appear in the summary.
        /// </summary>
        private readonly IEnumerable<string> _propertyNameToIgnore;
        /// <summary>
        /// Property names whose values are shortened with GetFileNameWithExtension before display.
        /// </summary>
        private readonly IEnumerable<string> _propertyCertificateNames;

        private OVPNConfig? SslVpnConfig => _guidedStepsControlState.ConnectionCreationObject.SslVpnConfig;
        public IList<PropertyDisplayObject> Properties => _properties;

        /// <summary>
        /// Observable, so the view updates as each row is added or as the list is re-sorted.
        /// </summary>
        private readonly IList<PropertyDisplayObject> _properties =
            new ObservableCollection<PropertyDisplayObject>();

        public class PropertyDisplayObject
        {
            public string PropertyName { get; set; } = string.Empty;
            public string? PropertyValue { get; set; } = string.Empty;
        }

        public ICommand SubmitCommand { get; }
        public ICommand BackCommand { get; }


        public SslVpnSummaryStepControlVm(GuidedStateContextWrapper stateContextWrapper,
            IConnectionStore connectionsStore,
            GuidedPropertyCollectionContextWrapper propertyCollectionContextWrapper,
            CreateCommand<SslVpnSummaryStepControlVm> guidedStepsSubmitCommand,
            CreateCommand optionsStepNavigateCommand) : base(connectionsStore)
        {
            _guidedPageState = stateContextWrapper.GuidedPageState;
            _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
            _propertyNameToIgnore = propertyCollectionContextWrapper.NamesToIgnore;
            _propertyCertificateNames = propertyCollectionContextWrapper.CertificateNames;
            _openModalNavigator = stateContextWrapper.OpenErrorModalNavigator;

            SubmitCommand = guidedStepsSubmitCommand.Invoke(this, ExceptionCallback);
            BackCommand = optionsStepNavigateCommand.Invoke();

            Initialize();
        }


        /// <summary>
        /// Unlike the base guided view model, every failure maps to ERROR_FAILURE; a
        /// GuidedStepException only supplies its error code's text as the message.
        /// </summary>
        private async void ExceptionCallback(Exception ex)
        {
            if (ex is GuidedStepException guidedStepException)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE,
                    guidedStepException.Error.GetErrorString());
                _openModalNavigator.Navigate();
            }
            else
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
                _openModalNavigator.Navigate();
            }
        }

        /// <summary>
        /// async void started from the constructor, so the view model exists before the rows finish
        /// loading, and exceptions must be caught here to reach the error modal.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                await LoadPropertiesAsync();
            }
            catch (Exception e)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, e.Message);
                _openModalNavigator.Navigate();
            }
        }

        private async ValueTask LoadPropertiesAsync()
        {
            // No config means no properties and an empty summary.
            var properties = SslVpnConfig?.GetType().GetProperties();
            if (properties == null)
            {
                return;
            }

            foreach (var propertyInfo in properties)
            {
                await AddPropertyAsync(propertyInfo);
            }
        }

        /// <summary>
        /// Each server becomes a row named "RemoteServer" whose value is name, port and protocol
        /// joined by spaces. A value that is not an IEnumerable of RemoteServer adds nothing. These
        /// rows are not sorted here; they move into order at the next sort.
        /// </summary>
        public ValueTask AddRemoteHostTask(object propertyValue)
        {
            if (propertyValue is not IEnumerable<RemoteServer> remoteServers)
            {
                return ValueTask.CompletedTask;
            }


            foreach (var remoteServer in remoteServers)
            {
                _properties.Add(new PropertyDisplayObject
                {
                    PropertyName = "RemoteServer",
                    PropertyValue = $"{remoteServer.Name} {remoteServer.Port} {remoteServer.Protocol}"
                });
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Re-sorts by copying, clearing and re-adding. The list object stays the same, so bindings
        /// to Properties keep working, and observers see a Clear followed by one Add per row.
        /// OrderBy is stable, so rows with the same name keep their relative order.
        /// </summary>
        private ValueTask SortPropertiesByNameTask()
        {
            var properties = _properties.OrderBy(item => item.PropertyName).ToList();
            _properties.Clear();

            foreach (var item in properties)
            {
                _properties.Add(item);
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// The filters run in order: ignore list, null value, RemoteServers expansion, then the
        /// text checks on ToString. For example, an int 0 gives "0" and a false bool gives "False",
        /// which equals bool.FalseString, so both are dropped. Each accepted row triggers a full
        /// re-sort.
        /// </summary>
        private async ValueTask AddPropertyAsync(PropertyInfo property)
        {
            if (_propertyNameToIgnore.Contains(property.Name))
            {
                return;
            }

            var propertyValue = property.GetValue(SslVpnConfig);
            if (propertyValue == null)
            {
                return;
            }

            if (property.Name.Equals("RemoteServers"))
            {
                await AddRemoteHostTask(propertyValue);
                return;
            }

            var value = propertyValue.ToString();
            if (string.IsNullOrEmpty(value) || value.Equals("0") || value.Equals(bool.FalseString))
            {
                return;
            }

            if (_propertyCertificateNames.Contains(property.Name))
            {
                value = value.GetFileNameWithExtension();
            }

            // TlsCrypt and TlsAuth get the same shortening even when they are absent from the
            // certificate name list.
            if (property.Name.Equals("TlsCrypt") || property.Name.Equals("TlsAuth"))
            {
                value = value.GetFileNameWithExtension();
            }

            _properties.Add(new PropertyDisplayObject
                { PropertyName = property.Name, PropertyValue = value });
            await SortPropertiesByNameTask();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
