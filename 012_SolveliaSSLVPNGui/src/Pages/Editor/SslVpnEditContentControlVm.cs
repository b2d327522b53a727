/*
 * Shows a connection's configuration as text with a matching line-number column, and reloads it
 * when the connection store reports an update to the same connection. GetConfig builds the text.
 * For Wireguard imports it deserializes the stored JSON config, refills two key fields from the
 * connection's secure strings and then formats it. Any other import type uses the connection's own
 * string form. Setting ConfigLines always rebuilds LineNumbers. Errors from the apply command,
 * from reloads and from line numbering are written into the shared EditorPageState, and then the
 * error modal is opened. Which certificate command is offered depends on the import type.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Linq;

using System.Windows;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.EditorContextWrappers;
using Solvelia.SSLVPN.Utilities;

using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Logging;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Extensions;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Gui.Pages.Editor
{
	// ------------------------------------------------------------------------
	// SslVpnEditContentControlVm class
	// ------------------------------------------------------------------------
	internal class SslVpnEditContentControlVm : VmBase
	{
		private readonly IConnectionStore _connectionStore;
		private readonly EditorPageState _editorPageState;
		/// <summary>
		/// The connection being edited. Store updates are matched against its Id, so updates for
		/// other connections are ignored.
		/// </summary>
		private readonly ConnectionObject _connectionObject;
		private readonly INavigator _openErrorModalNavigator;

		public ConnectionObject ConnectionObject => _connectionObject;

		private string _lineNumbers = string.Empty;
		/// <summary>
		/// Holds one number per line, each followed by a line break, and is rebuilt from
		/// ConfigLines.
		/// </summary>
		public string LineNumbers
		{
			get => _lineNumbers;
			set
			{
				_lineNumbers = value;
				OnPropertyChanged(nameof(LineNumbers));
			}
		}

		private string _configLines = string.Empty;
		public string ConfigLines
		{
			get => _configLines;
			set
			{
				_configLines = value;
				OnPropertyChanged(nameof(ConfigLines));
				// Rebuilding here keeps the column in step with every assignment, including the
				// initial load and later reloads.
				UpdateLineNumbers();
			}
		}

		public ICommand ApplyCommand { get; }
		public ICommand ImportCertifiacteCommand { get; }

		// ------------------------------------------------------------------------
		// Constructor
		// ------------------------------------------------------------------------
		public SslVpnEditContentControlVm(
			IConnectionStore connectionStore,
			EditorStateContextWrapper editorStateContextWrapper,
			CreateCommand<SslVpnEditContentControlVm> createSafeCommand,
			EditorNavigationContextWrapper navigationContextWrapper,
			INavigator openErrorModalNavigator)
		{
			_connectionStore = connectionStore;
			_editorPageState = editorStateContextWrapper.EditorPageState;
			_connectionObject = editorStateContextWrapper.ConnectionObject;

			_openErrorModalNavigator = openErrorModalNavigator;

			// The factory receives this instance and ExceptionCallback, so failures while applying
			// end up in the error modal.
			ApplyCommand = createSafeCommand(this, ExceptionCallback);

			// Ovpn imports get the new-certificate navigation command, and every other import type
			// gets the key-pair command.
			ImportCertifiacteCommand = _connectionObject.Connection.ImportType == ImportTypeEnum.Ovpn ?
				navigationContextWrapper.NavigateImportNewCertificateCommand(_connectionObject, ExceptionCallback) :
				navigationContextWrapper.NavigateKeyPairControlCommand(_connectionObject, ExceptionCallback);

			// The config is loaded before subscribing, so the constructor fills ConfigLines
			// without going through the store update path.
			Intitialize();
			RegisterEvents();
		}

		// ------------------------------------------------------------------------
		// Initializer
		// ------------------------------------------------------------------------
		private void Intitialize()
		{
			// Clears any modal still open on the shared editor state before the config is shown.
			_editorPageState.CloseModal();

			try
			{
				ConfigLines = GetConfig(_connectionObject).TrimEnd();
			}
			catch (Exception ex)
			{
				// On failure, the exception message itself becomes the editor text, and no modal
				// is opened on this path.
				ConfigLines = ex.Message;
			}
		}

		// ------------------------------------------------------------------------
		// Event Registration Methods
		// ------------------------------------------------------------------------
		private void RegisterEvents()
		{
			_connectionStore.ConnectionUpdated += OnConnectionUpdated!;
		}

		private void UnregisterEvents()
		{
			_connectionStore.ConnectionUpdated -= OnConnectionUpdated!;
		}

		// ------------------------------------------------------------------------
		// Error handling
		// ------------------------------------------------------------------------
		protected async void ExceptionCallback(Exception ex)
		{
			// A GuidedStepException carries an error value that GetErrorString turns into text.
			// Any other exception shows its Message.
			String message = ex is GuidedStepException guidedStepException ? guidedStepException.Error.GetErrorString() : ex.Message;
			// The message is stored before navigation so the modal displays it.
			await _editorPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, message);
			_openErrorModalNavigator!.Navigate();
		}

		// ------------------------------------------------------------------------
		// Event handling
		// ------------------------------------------------------------------------
		private Task OnConnectionUpdated(ConnectionObject connectionObject)
		{
			// Only an update to the connection shown here reloads the text.
			if (_connectionObject.Connection.Id.Equals(connectionObject.Id))
			{
				UpdateConnectionConfig(connectionObject);
			}

			// A completed task is returned at once because the reload runs in an async void method
			// that is not awaited here.
			return Task.CompletedTask;
		}

		// ------------------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------------------

		private static string GetConfig(ConnectionObject connectionObject)
		{
			if (connectionObject.Connection.ImportType == ImportTypeEnum.Wireguard)
			{
				// The Wireguard config is stored as JSON. A null result throws
				// InvalidCastException, which callers show as the editor text or in the error
				// modal.
				if (JsonConvert.DeserializeObject<WireguardConfig>(connectionObject.Connection.ToSafeDTO().Config) is not WireguardConfig wireguardConfig)
				{
					throw new InvalidCastException();
				}

				// The preshared key and cert are filled from RootCa and PublicKey, converted to
				// plain strings, before the config is formatted.
				wireguardConfig.PresharedKey = connectionObject.Connection.RootCa.ConvertToUnsecureString();
				wireguardConfig.Cert = connectionObject.Connection.PublicKey.ConvertToUnsecureString();

				return wireguardConfig.AsString();
			}

			return connectionObject.Connection.ConnectionConfigAsString();
		}

		private async void UpdateConnectionConfig(ConnectionObject connectionObject)
		{
			try
			{
				// TrimEnd removes trailing line breaks and spaces, so empty trailing lines are not
				// numbered.
				ConfigLines = GetConfig(connectionObject).TrimEnd();
				// A successful reload is reported through the same modal as errors, typed
				// ERROR_SUCCESS.
				await _editorPageState.SetErrorAsync(ErrorTypes.ERROR_SUCCESS, ErrorCode.CONNECTION_EDIT_SUCCESS.GetErrorString());
				_openErrorModalNavigator.Navigate();
			}
			catch (Exception ex)
			{
				await _editorPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
				_openErrorModalNavigator.Navigate();
			}
		}

		private async void UpdateLineNumbers()
		{
			try
			{
				var lineNumbers = new StringBuilder();
				// The line count is the number of newlines plus one. For "a\nb" there is one
				// newline, so i runs 1 and 2. Empty text still gets the single number 1.
				for (var i = 1; i < ConfigLines.Count(c => c == '\n') + 2; i++)
				{
					lineNumbers.AppendLine(i.ToString());
				}

				LineNumbers = lineNumbers.ToString();
			}
			catch (Exception ex)
			{
				// Line-numbering errors are reported through the shared state and modal like any
				// other failure.
				await _editorPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
				_openErrorModalNavigator.Navigate();
			}
		}

		// ------------------------------------------------------------------------
		// Override Dispose method
		// ------------------------------------------------------------------------
		public override void Dispose()
		{
			// The modal is closed before detaching, so none remains on the shared editor state
			// after this view goes away.
			_editorPageState.CloseModal();
			UnregisterEvents();
			base.Dispose();
		}
	}
}
