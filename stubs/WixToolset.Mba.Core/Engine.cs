// Stand-in for the WiX Burn engine's managed API (package WixToolset.Mba.Core, not served here).
// It holds only the types and members that 010 CustomBootstrapper uses; the real engine is the
// native Burn host that loads the bundle's bootstrapper application and drives it.
namespace WixToolset.Mba.Core;

/// <summary>The action the bundle is asked to perform.</summary>
public enum LaunchAction
{
    Unknown,
    Uninstall,
    Install,
    Repair,
}

/// <summary>The state a package of the bundle was detected in.</summary>
public enum PackageState
{
    Absent,
    Present,
}

/// <summary>How a bundle found on the machine relates to this bundle.</summary>
public enum RelationType
{
    None,
    Upgrade,
}

public enum LogLevel
{
    Standard,
    Error,
}

/// <summary>The calls the bootstrapper application makes into the engine.</summary>
public interface IEngine
{
    /// <summary>Starts detection; ends with <see cref="BootstrapperApplication.DetectComplete"/>.</summary>
    void Detect();

    /// <summary>Plans the action; ends with <see cref="BootstrapperApplication.PlanComplete"/>.</summary>
    void Plan(LaunchAction action);

    /// <summary>Applies the plan; reports <see cref="BootstrapperApplication.Progress"/> and ends
    /// with <see cref="BootstrapperApplication.ApplyComplete"/>.</summary>
    void Apply(IntPtr hwndParent);

    /// <summary>Ends the engine with the given exit code.</summary>
    void Quit(int exitCode);

    void Log(LogLevel level, string message);

    /// <summary>Reads a version variable such as "WixBundleVersion".</summary>
    string GetVariableVersion(string name);

    /// <summary>Sets a string variable that the bundle hands on to its packages.</summary>
    void SetVariableString(string name, string value, bool formatted);
}

/// <summary>The command the engine was started with.</summary>
public interface IBootstrapperCommand
{
    LaunchAction Action { get; }

    /// <summary>The arguments the engine did not consume itself, as one string.</summary>
    string CommandLine { get; }
}

/// <summary>Names the class in the bootstrapper application's assembly that the engine creates
/// with its <see cref="IEngine"/> and <see cref="IBootstrapperCommand"/>.</summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class BootstrapperApplicationTypeAttribute : Attribute
{
    public BootstrapperApplicationTypeAttribute(Type type)
    {
        Type = type;
    }

    public Type Type { get; }
}
