using Solvelia.SSLVPN.CustomBootstrapper.Common;
using Solvelia.SSLVPN.CustomBootstrapper.ViewModels;
using WixToolset.Mba.Core;

namespace Solvelia.SSLVPN.CustomBootstrapper.Tests;

public class MainWindowVmTests
{
    private static (MainWindowVm Vm, CustomBootstrapperApplication Ba, TestEngine Engine) Create(string commandLine, string bundleVersion = "3.0.0.0", LaunchAction action = LaunchAction.Install)
    {
        var engine = new TestEngine(bundleVersion);
        var ba = new CustomBootstrapperApplication(engine, new TestCommand(commandLine, action));
        return (new MainWindowVm(ba), ba, engine);
    }

    [Theory]
    [InlineData("/s")]
    [InlineData("/silent")]
    public void EachSwitchOfTheCommandLineEndsInItsValue(string silent)
    {
        var vm = Create($"{silent} /enrollment ZXlKaGJHY2k= /accept-license-agreement=yes /show-license /force-enrollment /sys-import").Vm;

        Assert.True(vm.IsSilent);
        Assert.Equal("ZXlKaGJHY2k=", vm.Cli.EnrollmentProfile);
        Assert.True(vm.Cli.AcceptLicenseAgreement);
        Assert.True(vm.Cli.ShowLicense);
        Assert.True(vm.Cli.EnrollmentForce);
        Assert.True(vm.Cli.ImportAsSystemConnection);
    }

    [Theory]
    [InlineData("/accept-license-agreement")]
    [InlineData("/accept-license-agreement=no")]
    [InlineData("/accept-license-agreement yes")]
    [InlineData("/Accept-License-Agreement=yes")]
    public void AMalformedLicenseAcceptanceLeavesItFalse(string commandLine)
    {
        var vm = Create(commandLine).Vm;

        Assert.False(vm.Cli.AcceptLicenseAgreement);
        Assert.False(vm.IsSilent);
    }

    [Fact]
    public void ASilentInstallWithoutAcceptedLicenseIsNotPlanned()
    {
        var (vm, ba, engine) = Create("/s");
        int? exitCode = null;
        vm.Finished += code => exitCode = code;

        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Empty(engine.Plans);
        Assert.Equal(unchecked((int)0x80070642), exitCode);
    }

    [Fact]
    public void ASilentInstallHandsOnTheEnrollmentAndOptions()
    {
        var (_, ba, engine) = Create("/s /accept-license-agreement=yes /enrollment ZXlKaGJHY2k= /sys-import");

        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Equal([LaunchAction.Install], engine.Plans);
        Assert.Equal("ZXlKaGJHY2k=", engine.Variables["EnrollmentProfile"]);
        Assert.Equal("0", engine.Variables["EnrollmentForce"]);
        Assert.Equal("1", engine.Variables["ImportAsSystemConnection"]);
    }

    [Fact]
    public void AProfileThatIsNoBase64IsNotHandedOn()
    {
        var (_, ba, engine) = Create("/s /accept-license-agreement=yes /enrollment not*base64");

        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Equal([LaunchAction.Install], engine.Plans);
        Assert.Equal(string.Empty, engine.Variables["EnrollmentProfile"]);
    }

    [Fact]
    public void AnOlderInstalledVersionIsUpgradedAndANewerOneLeftAlone()
    {
        var (vm, ba, engine) = Create("/s", "3.0.0.0");
        ba.OnDetectRelatedBundle(new DetectRelatedBundleEventArgs(RelationType.Upgrade, "2.5.0.0"));
        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Equal(SetupState.Upgrade, vm.State);
        Assert.Equal([LaunchAction.Install], engine.Plans);

        (vm, ba, engine) = Create("/s", "3.0.0.0");
        int? exitCode = null;
        vm.Finished += code => exitCode = code;
        ba.OnDetectRelatedBundle(new DetectRelatedBundleEventArgs(RelationType.Upgrade, "3.1.0.0"));
        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Empty(engine.Plans);
        Assert.Equal(0, exitCode);
    }

    [Theory]
    [InlineData(LaunchAction.Uninstall)]
    [InlineData(LaunchAction.Repair)]
    public void ASilentStartFromAppsAndFeaturesPlansItsActionOnTheInstalledClient(LaunchAction action)
    {
        var (_, ba, engine) = Create("/s", action: action);
        ba.OnDetectPackageComplete(new DetectPackageCompleteEventArgs("client", PackageState.Present));

        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        Assert.Equal([action], engine.Plans);
    }

    [Theory]
    [InlineData(0x80070643, "ERROR_INSTALL_FAILURE")]
    [InlineData(0x80070650, "ERROR_INVALID_FIELD")]
    public void AFailedApplyEndsWithItsCodeAndText(uint status, string key)
    {
        var (vm, ba, _) = Create("/s /accept-license-agreement=yes");
        int? exitCode = null;
        vm.Finished += code => exitCode = code;
        ba.OnDetectComplete(new DetectCompleteEventArgs(0));

        ba.OnApplyComplete(new ApplyCompleteEventArgs(unchecked((int)status)));

        Assert.Equal(unchecked((int)status), exitCode);
        Assert.Equal(Utils.LanguageProvider.GetString(key), vm.StatusText);
    }

    [Fact]
    public void TheWizardAsksForTheLicenseBeforeGoingOnAndLeadsAnInstalledClientToModify()
    {
        var (vm, ba, _) = Create(string.Empty);
        Assert.False(vm.NextCommand.CanExecute(null));
        ba.OnDetectComplete(new DetectCompleteEventArgs(0));
        vm.NextCommand.Execute(null);
        Assert.Equal(SetupPage.LICENSE, vm.CurrentPage);
        Assert.False(vm.NextCommand.CanExecute(null));
        vm.LicenseAccepted = true;
        Assert.True(vm.NextCommand.CanExecute(null));

        (vm, ba, _) = Create(string.Empty);
        ba.OnDetectPackageComplete(new DetectPackageCompleteEventArgs("client", PackageState.Present));
        ba.OnDetectComplete(new DetectCompleteEventArgs(0));
        vm.NextCommand.Execute(null);
        Assert.Equal(SetupPage.MODIFY, vm.CurrentPage);
    }
}
