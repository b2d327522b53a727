using WixToolset.Mba.Core;

namespace Solvelia.SSLVPN.CustomBootstrapper.Tests;

/// <summary>
/// Records what the bootstrapper asks of the engine.
/// </summary>
internal class TestEngine(string bundleVersion = "3.0.0.0") : IEngine
{
    public List<LaunchAction> Plans { get; } = [];
    public Dictionary<string, string> Variables { get; } = [];

    public void Detect() { }
    public void Plan(LaunchAction action) => Plans.Add(action);
    public void Apply(IntPtr hwndParent) { }
    public void Quit(int exitCode) { }
    public void Log(LogLevel level, string message) { }
    public string GetVariableVersion(string name) => name == "WixBundleVersion" ? bundleVersion : string.Empty;
    public void SetVariableString(string name, string value, bool formatted) => Variables[name] = value;
}

internal record TestCommand(string CommandLine, LaunchAction Action = LaunchAction.Install) : IBootstrapperCommand;
