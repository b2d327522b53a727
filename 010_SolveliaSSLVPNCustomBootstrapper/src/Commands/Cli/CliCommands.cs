/*
 * Plain holder for five settable options: four flags that start false and an enrollment profile
 * string that starts empty rather than null.
 */
namespace Solvelia.SSLVPN.CustomBootstrapper.Commands.Cli {
    internal class CliCommands {
        public bool ShowLicense { get; set; } = false;
        public string EnrollmentProfile { get; set; } = string.Empty;
        public bool AcceptLicenseAgreement { get; set; } = false;
        public bool EnrollmentForce { get; set; } = false;
        public bool ImportAsSystemConnection { get; set; } = false;
    }
}
