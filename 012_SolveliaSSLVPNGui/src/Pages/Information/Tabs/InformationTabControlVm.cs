/*
 * Provides the information tab's bindings. ProductVersion is read through FileExtension each time
 * it is queried. The two commands, for opening the license agreement modal and the privacy policy,
 * are each built once by injected factories in the constructor.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Extensions;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs
{
    internal class InformationTabControlVm : VmBase
    {
        /*** public interface methods *********************************************/
        /**************************************************************************/
        public static string ProductVersion => FileExtension.GetProductVerion();
        
        /// <summary>
        /// Assigned only in the constructor, so each view model keeps the same command instance for
        /// its lifetime.
        /// </summary>
        public ICommand OpenEulaModalCommand { get; }
        public ICommand OpenPrivacyPolicyCommand { get; }


        /*** Constructors *********************************************************/
        /**************************************************************************/
        public InformationTabControlVm(CreateCommand openEulaModalCommand, CreateCommand openPrivacyPolicyCommand)
        {
            OpenEulaModalCommand = openEulaModalCommand.Invoke();
            OpenPrivacyPolicyCommand = openPrivacyPolicyCommand.Invoke();
        }

        /*** public override methods **********************************************/
        /**************************************************************************/
        public override void Dispose() 
        {
            // Holds no resources of its own, so disposal only defers to the base class.
            base.Dispose();
        }
    }
}
