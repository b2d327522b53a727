// Stand-in for the WiX Burn engine's managed API (package WixToolset.Mba.Core, not served here).
// The engine creates the derived class, calls Run on the UI thread and reports its work through
// the On... methods, which raise the events that the application listens to.
namespace WixToolset.Mba.Core;

public abstract class BootstrapperApplication
{
    protected BootstrapperApplication(IEngine engine, IBootstrapperCommand command)
    {
        Engine = engine;
        Command = command;
    }

    public IEngine Engine { get; }

    public IBootstrapperCommand Command { get; }

    public event EventHandler<DetectRelatedBundleEventArgs>? DetectRelatedBundle;
    public event EventHandler<DetectPackageCompleteEventArgs>? DetectPackageComplete;
    public event EventHandler<DetectCompleteEventArgs>? DetectComplete;
    public event EventHandler<PlanCompleteEventArgs>? PlanComplete;
    public event EventHandler<ProgressEventArgs>? Progress;
    public event EventHandler<ApplyCompleteEventArgs>? ApplyComplete;

    /// <summary>Runs the application; the engine quits when it returns.</summary>
    public abstract void Run();

    public void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args) => DetectRelatedBundle?.Invoke(this, args);
    public void OnDetectPackageComplete(DetectPackageCompleteEventArgs args) => DetectPackageComplete?.Invoke(this, args);
    public void OnDetectComplete(DetectCompleteEventArgs args) => DetectComplete?.Invoke(this, args);
    public void OnPlanComplete(PlanCompleteEventArgs args) => PlanComplete?.Invoke(this, args);
    public void OnProgress(ProgressEventArgs args) => Progress?.Invoke(this, args);
    public void OnApplyComplete(ApplyCompleteEventArgs args) => ApplyComplete?.Invoke(this, args);
}

/// <summary>A bundle of the same family found on the machine, with its version.</summary>
public class DetectRelatedBundleEventArgs(RelationType relationType, string version) : EventArgs
{
    public RelationType RelationType { get; } = relationType;
    public string Version { get; } = version;
}

public class DetectPackageCompleteEventArgs(string packageId, PackageState state) : EventArgs
{
    public string PackageId { get; } = packageId;
    public PackageState State { get; } = state;
}

/// <summary>Status is an HRESULT: 0 on success.</summary>
public class DetectCompleteEventArgs(int status) : EventArgs
{
    public int Status { get; } = status;
}

/// <summary>Status is an HRESULT: 0 on success.</summary>
public class PlanCompleteEventArgs(int status) : EventArgs
{
    public int Status { get; } = status;
}

public class ProgressEventArgs(int overallPercentage) : EventArgs
{
    public int OverallPercentage { get; } = overallPercentage;
}

/// <summary>Status is an HRESULT: 0 on success; a success that needs a restart comes as the
/// HRESULT of ERROR_SUCCESS_REBOOT_REQUIRED (3010) or ERROR_SUCCESS_REBOOT_INITIATED (1641).</summary>
public class ApplyCompleteEventArgs(int status) : EventArgs
{
    public int Status { get; } = status;
}
