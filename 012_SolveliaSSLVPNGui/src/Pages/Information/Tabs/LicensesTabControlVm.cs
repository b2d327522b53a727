/*
 * Fills the licenses tab with one item view model per entry of an injected package-to-license map.
 * The items are created by an injected factory in the constructor, in the dictionary's enumeration
 * order, and added to an ObservableCollection. That collection is exposed as IList, so the view
 * sees additions and removals. The list is built once. Later changes to the map are not reflected.
 * Dispose empties the list.
 */
using Solvelia.SSLVPN.Gui.Enumerations;
using System.Collections.ObjectModel;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs
{
    internal class LicensesTabControlVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        public IList<LicenseItemControlVm> LicensesList => _licensesList;


        /*** private variables ****************************************************/
        /**************************************************************************/
        private readonly ObservableCollection<LicenseItemControlVm> _licensesList = new();
        /// <summary>
        /// Read only during Initialize. An empty map yields an empty list.
        /// </summary>
        private readonly Dictionary<PackageTypes, LicenseTypes> _packageMap;
        /// <summary>
        /// Factory for each list entry. It receives the whole key-value pair, so the item sees both
        /// the package and its license type.
        /// </summary>
        private readonly Func<KeyValuePair<PackageTypes, LicenseTypes>, LicenseItemControlVm> _createLicenseItemControlVm;


        /*** Constructors *********************************************************/
        /**************************************************************************/
        public LicensesTabControlVm(Dictionary<PackageTypes, LicenseTypes> packageMap, Func<KeyValuePair<PackageTypes, LicenseTypes>, LicenseItemControlVm> createLicenseItemControlVm)
        {
            _packageMap = packageMap;
            _createLicenseItemControlVm = createLicenseItemControlVm;
            Initialize();
        }

        /*** public management methods ********************************************/
        /**************************************************************************/
        private void Initialize()
        {
            // Creates exactly one item per map entry, so the list count equals the map count.
            foreach (var packageMap in _packageMap)
            {
                _licensesList.Add(_createLicenseItemControlVm.Invoke(packageMap));                
            }
        }

        /*** public override methods **********************************************/
        /**************************************************************************/
        public override void Dispose() 
        {
            // Clearing only removes the items. They are not disposed here.
            LicensesList.Clear();
            base.Dispose();
        }
    }
}
