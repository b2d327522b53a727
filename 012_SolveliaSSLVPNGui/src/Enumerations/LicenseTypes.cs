namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// Contains a list of licenses for open source projects. This list will be expanded every time a new open source project appears.
/// </summary>
/// <seealso>
///   <cref>https://opensource.org/licenses/</cref>
/// </seealso>
public enum LicenseTypes
{
  /// <summary>
  /// The name of the NUnit project.
  /// </summary>
  N_UNIT,

  /// <summary>
  /// The name of the NUnit Analyzer project.
  /// </summary>
  N_UNIT_ANALYZER,

  /// <summary>
  /// The type of the APACHE 2 license.
  /// </summary>
  APACHE_2,

  /// <summary>
  /// The type of the copyleft licence.
  /// </summary>
  WIREGUARD_PREBUILD_BINARIES,

  /// <summary>
  /// The type of the microsoft permissiv license.
  /// </summary>
  MS_RECIPROCAL,

  /// <summary>
  /// The type of the MIT open source license.
  /// </summary>
  MIT,

  /// <summary>
  /// The type of the MIT - B open source license.
  /// </summary>
  MIT_B,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - E/F/G/I-NN open source license. <br/>
  ///   <br/>
  ///   E: E.g. Castle DynamicProxy, clucene <br/>
  ///   F: E.g. Core Type Libraries <br/>
  ///   G: E.g. Guid Helper Library (GHL) <br/>
  ///   I: E.g. icu <br/>
  ///   J: E.g. Json.NET <br/>
  ///   M: E.g. Mono PInvoke Tool <br/>
  ///   N: E.g. Newtonsoft.Json <br/>
  ///   BB: E.g. Unirest .NET
  ///   </para>
  /// </summary>
  MIT_E_F_G_I_J_M_N_BB,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - H open source license. <br/>
  ///   <br/>
  ///   H: E.g. MahApps.Metro
  ///   </para>
  /// </summary>
  MIT_H,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - J/N-NN-O-N-P-Q-S-T-U-V-V-W-X-Y-Z open source license. <br/>
  ///   <br/>
  ///   J: E.g. Moq <br/>
  ///   N: E.g. Release It! <br/>
  ///   O: E.g. Smileys Icon Pack <br/>
  ///   DD: E.g. URI.js
  ///   </para>
  /// </summary>
  MIT_O_DD,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - K open source license. <br/>
  ///   <br/>
  ///   K: E.g. MahApps.Metro.IconPacks
  ///   </para>
  /// </summary>
  MIT_K,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - L open source license. <br/>
  ///   <br/>
  ///   L: E.g. LiveCharts
  ///   </para>
  /// </summary>
  MIT_L,

  /// <summary>
  ///
  ///   <para>
  ///   The type of the MIT - Q open source license. <br/>
  ///   <br/>
  ///   Q: E.g. QR Code Generator
  ///   </para>
  /// </summary>
  MIT_Q,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - R open source license. <br/>
  ///   <br/>
  ///   R: E.g. Render.js
  ///   </para>
  /// </summary>
  MIT_R,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - CC open source license. <br/>
  ///   <br/>
  ///   CC: E.g. LibreSwan
  ///   </para>
  /// </summary>
  MIT_CC_ISC,

  /// <summary>
  ///   <para>
  ///   The type of the MIT - EE open source license. <br/>
  ///   <br/>
  ///   EE: E.g. Quill
  ///   </para>
  /// </summary>
  MIT_EE,

  /// <summary>
  /// The IL-Merge open source license.
  /// </summary>
  IL_MERGE,
}
