/*
 * Twenty-seven public constants numbered zero to twenty-six in declaration order.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// The type of the PackageTypes for the .NET project.
/// </summary>
public enum PackageTypes
{
  /// <summary>
  /// MS_EXTENSIONS_HOSTING is zero and so the default value.
  /// </summary>
  MS_EXTENSIONS_HOSTING,
  MS_EXTENSIONS_HOSTING_ABSTRACTION,
  MS_EXTENSIONS_HOSTING_WINDOWS_SERVICE,
  MS_EXTENSIONS_DI,
  MS_EXTENSIONS_HTTP,
  MS_ENTITY_FRAMEWORK_CORE,
  MS_NET_TEST_SDK,
  NEWTONSOFT_JSON,
  SYSTEM_SECURITY_CRYPTOGRAPHY_PROTECTDATA,
  WIX_TOOLS,
  WIREGUARD_NT_DLL,
  COVERLET_COLLECTOR,
  X_UNIT,
  X_UNIT_RUNNER_VS,
  APPIUM_WEBDRIVER,
  /// <summary>
  /// N_UNIT is fifteen here but zero in LicenseTypes, so a numeric cast between the two enums does
  /// not keep names.
  /// </summary>
  N_UNIT,
  N_UNIT_ANALYZER,
  N_UNIT_3_TEST_ADAPTER,
  M_DESIGN_ICONS,
  LIVE_CHARTS,
  NSEC,
  NET_RUNTIME,
  OPENSSL,
  WIREGUARD,
  MS_EXTENSIONS_CONFIGURATION_INI,
  MS_EXTENSIONS_LOGGING_ABSTRACTIONS,
  IL_MERGE,
}
