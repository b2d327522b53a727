/*
 * Opens the privacy policy page with the system's default handler, choosing the English or German
 * address from the language in the application settings.
 */
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Gui.Stores;
using System.Diagnostics;

namespace Solvelia.SSLVPN.Gui.Commands.Information
{
    internal class OpenPrivacyPolicyCommand : BaseCommand
    {
        private const string PRIVACY_POLICY_DE = "https://portal.vendor.example/sms-policy/windows/client/privacy-policy?lang=de";
        private const string PRIVACY_POLICY_EN = "https://portal.vendor.example/sms-policy/windows/client/privacy-policy";

        private readonly ApplicationStore _applicationStore;

        public OpenPrivacyPolicyCommand(ApplicationStore store)
        {
            _applicationStore = store;
        }

        public override void Execute(object parameter)
        {
            string policy;
            // Only LanguageCulture.English selects the English address; every other value falls
            // back to the German one.
            if (_applicationStore.Settings.Language == LanguageCulture.English)
            {
                policy = PRIVACY_POLICY_EN;
            }
            else
            {
                policy = PRIVACY_POLICY_DE;
            }

            // UseShellExecute must be true so the shell hands the address to the registered
            // browser; with it false, Process.Start would try to run the address as an executable
            // and fail.
            Process.Start(new ProcessStartInfo
            {
                FileName = policy,
                UseShellExecute = true
            });
        }
    }
}
