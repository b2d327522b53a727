/*
 * Represents one entry of the licenses list for a package-to-license pair. The displayed name and
 * description are localized strings looked up each time with keys built from the package value.
 * The name uses the package value itself, and the description appends "_LINK" to it. The view
 * command comes from a generic factory that receives the license type and a callback method of
 * this class.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs
{
    internal class LicenseItemControlVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        public string LicenseName => ApplicationResourceExtension.GetString(_keyPair.Key.ToString());
        /// <summary>
        /// The key is the package enum value's name followed by "_LINK", for example "X_LINK" for a
        /// package X.
        /// </summary>
        public string LicenseDescription => ApplicationResourceExtension.GetString($"{_keyPair.Key}_LINK");
        public ICommand ViewLicenseCommand { get; }


        /*** private variables ****************************************************/
        /**************************************************************************/
        private readonly KeyValuePair<PackageTypes, LicenseTypes> _keyPair;

        /*** Constructors *********************************************************/
        /**************************************************************************/
        public LicenseItemControlVm(KeyValuePair<PackageTypes, LicenseTypes> keyPair, CreateCommand<LicenseTypes> navigateViewLicenseCommand)
        {
            _keyPair = keyPair;
            // Passes the license type, not the package, so several packages mapped to the same
            // license open the same license view.
            ViewLicenseCommand = navigateViewLicenseCommand.Invoke(_keyPair.Value, ExcpetionCallback);
        }

        /*** public management methods ********************************************/
        /**************************************************************************/
        private void ExcpetionCallback(Exception ex)
        {

        }

        /*** public override methods **********************************************/
        /**************************************************************************/
        public override void Dispose() 
        {
            base.Dispose();
        }
    }
}
