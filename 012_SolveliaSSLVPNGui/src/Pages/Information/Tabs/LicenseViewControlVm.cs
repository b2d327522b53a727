/*
 * Shows the title and full text of one license type. Both come from localized strings whose keys
 * are the type's name plus "_TITLE" or "_DEFINITION". The definition is fetched through
 * GetStringTrimmedStart, and the title is fetched through GetString. CloseCommand comes from a
 * factory passed in as navigateLicenseTabCommand.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs
{
    internal class LicenseViewControlVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        public string Title => ApplicationResourceExtension.GetString($"{_licenseType}_TITLE");
        /// <summary>
        /// Unlike Title, this uses GetStringTrimmedStart, and each read performs a fresh lookup.
        /// </summary>
        public string Definition => ApplicationResourceExtension.GetStringTrimmedStart($"{_licenseType}_DEFINITION");
        public ICommand CloseCommand { get; }


        /*** private variables ****************************************************/
        /**************************************************************************/
        private readonly LicenseTypes _licenseType;

        
        /*** Constructors *********************************************************/
        /**************************************************************************/
        public LicenseViewControlVm(LicenseTypes licenseType, CreateCommand navigateLicenseTabCommand)
        {
            _licenseType = licenseType;

            // The constructor parameter name suggests closing returns to the licenses tab, but the
            // factory alone determines the command.
            CloseCommand = navigateLicenseTabCommand.Invoke();
        }

        /*** public override methods **********************************************/
        /**************************************************************************/
        public override void Dispose() 
        {
            base.Dispose();
        }
    }
}
