/*
 * Builds the view model for a modal that shows the license agreement as a WPF FlowDocument. The
 * document is loaded from an embedded RTF resource, and the language setting picks which one. The
 * constructor starts GetRtfDocument without awaiting it. Until the load finishes, IsLoading stays
 * true and RtfDocument returns an empty placeholder. When the load completes, a private event
 * calls OnLoadedDocument, which raises change notifications once and then detaches itself. If
 * loading throws, a one-paragraph document with a localized not-found message is shown instead.
 */
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Stores;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Information
{
    internal class EulaModalControlVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        public bool IsLoading { get; private set; } = true;
        /// <summary>
        /// Falls back to the placeholder while nothing is loaded, so a binding never receives null,
        /// including after Dispose clears the loaded document.
        /// </summary>
        public FlowDocument RtfDocument
        {
            get
            {
                if (_loadedDocument != null)
                {
                    return _loadedDocument;
                }
                return _placeHolderDocument;
            }
        }

        public ICommand CloseCommand { get; }


        /*** private variables ****************************************************/
        /**************************************************************************/
        private const string NAMESPACE_WITH_DOT = "Solvelia.SSLVPN.Gui.";
        /// <summary>
        /// Resource names are the namespace prefix plus one of these file names, for example
        /// "Solvelia.SSLVPN.Gui.eula_en.rtf" for English.
        /// </summary>
        private const string EULA_DE = "eula.rtf"; 
        private const string EULA_EN = "eula_en.rtf";

        private readonly ApplicationStore _applicationStore;
        private readonly FlowDocument _placeHolderDocument = new FlowDocument();
        private FlowDocument? _loadedDocument;
        /// <summary>
        /// Has a single subscriber, OnLoadedDocument, added in the constructor and removed after
        /// its first call.
        /// </summary>
        private event Action? _loadedDocumentEvent;

        /*** constructor **********************************************************/
        /**************************************************************************/
        public EulaModalControlVm(ApplicationStore applicationStore, CreateCommand createCloseCommand)
        {
            _applicationStore = applicationStore;

            CloseCommand = createCloseCommand.Invoke();

            _loadedDocumentEvent += OnLoadedDocument;

            // Not awaited, so the constructor returns before the document exists and the view
            // first shows the placeholder.
            GetRtfDocument();
        }

        /*** public management methods ********************************************/
        /**************************************************************************/
        private void OnLoadedDocument()
        {
            IsLoading = false;
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(RtfDocument));

            // Detaching here makes the completion handling run at most once.
            _loadedDocumentEvent -= OnLoadedDocument;
        }
        private async Task GetRtfDocument()
        {
            LanguageCulture eulaType = _applicationStore.Settings.Language;
            string eulaFileName = NAMESPACE_WITH_DOT;
            switch (eulaType)
            {
                case LanguageCulture.English:
                    {
                        eulaFileName += EULA_EN;                        
                        break;
                    }
                // The default label shares the German block, so every language except English gets
                // the German file.
                default:
                case LanguageCulture.Deutsch:
                    {
                        eulaFileName += EULA_DE;
                        break;
                    }
            }

            // The FlowDocument is built inside a dispatcher call, so it belongs to the UI thread
            // that binds to it. Background priority lets pending rendering and input run first.
            await Application.Current.Dispatcher.InvokeAsync(() => 
            {
                try
                {
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    using (var stream = assembly.GetManifestResourceStream(eulaFileName))
                    {
                        _loadedDocument = new();
                        TextRange documentTextRange = new(_loadedDocument.ContentStart, _loadedDocument.ContentEnd);
                        documentTextRange.Load(stream, DataFormats.Rtf);
                    }
                }
                catch
                {
                    // Any failure, such as a missing resource stream, ends here. An empty string
                    // is used if the localized message is null.
                    _loadedDocument = new(
                        new Paragraph(
                            new Run(ApplicationResourceExtension.GetString("InformationPageLicenseAgreementNotFound") ?? "")
                        )
                    );
                }
            }, System.Windows.Threading.DispatcherPriority.Background);

            // Runs after the dispatcher call completes, when _loadedDocument is already set, so
            // the notifications carry the final document.
            _loadedDocumentEvent?.Invoke();
        }

        /*** public override methods ********************************************/
        /**************************************************************************/
        public override void Dispose()
        {            
            // Releases the loaded document. Any later read of RtfDocument returns the placeholder.
            _loadedDocument = null;
            base.Dispose();
        }
    }
}
