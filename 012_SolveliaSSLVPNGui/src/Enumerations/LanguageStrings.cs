/*
 * Thirty-three keys, numbered zero to thirty-two in declaration order; because the enum is
 * internal, only this assembly can use them.
 */
namespace Solvelia.SSLVPN.Gui.Enumerations;

/// <summary>
/// The languagestrings.
/// </summary>
internal enum LanguageStrings
{
  /// <summary>
  /// ConnectionNameEmpty is zero, so an unset LanguageStrings field or default(LanguageStrings)
  /// equals it.
  /// </summary>
  ConnectionNameEmpty,
  ConnectionFailedText,
  ConnectionDisconnectedText,
  ConnectionConnectingText,
  ConnectionConnectedText,
  ConnectionAuthFailed,
  ReadBigDataFailed,
  DisconnectedConnectionStaus,
  NoConnectionStaus,
  ConnectingGenericName,
  ConnectedGenericName,
  FailedGenericName,
  FlagAscToolTip,
  FlagSslVpnToolTip,
  FlagWireguardToolTip,
  FlagSystemToolTip,
  FlagAutoConnectToolTip,
  FlagConnectOnStartupToolTip,
  FlagCredentialsToolTip,
  FlagPreLogonToolTip,
  FlagPinToolTip,
  PinCreationTitleText,
  PinCreationDescriptionText,
  PinSubmitTitleText,
  PinSubmitDescriptionText,
  OTPSubmitTitleText,
  OTPSubmitDescriptionText,
  MultiSelectNoSelection,
  MultiExportFailed,
  MultiExportSuccess,
  MultiDeleteSuccess,
  RenameConnectionDescriptionText,
  /// <summary>
  /// This last member is thirty-two; appending after it keeps every earlier value, while inserting
  /// elsewhere shifts all later numbers.
  /// </summary>
  InformationPageLicenseAgreementNotFound
}
