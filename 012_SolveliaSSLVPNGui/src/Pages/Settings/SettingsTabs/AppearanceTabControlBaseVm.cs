/*
 * Base view model for the appearance settings tab, covering start-minimal GUI, popup, dark mode
 * and language. The start-minimal GUI visibility is left to subclasses. Each check-box getter
 * reads the current Settings, and each setter writes one named key through SetSettings. When the
 * ApplicationStore raises AppSettingsChanged, the language list is rebuilt and the bound
 * properties are re-announced. Language names are mapped to LanguageCulture values by exact string
 * comparison. Dispose detaches the store subscription.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Settings;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;
using System;
using System.Collections.Generic;
using Solvelia.SSLVPN.Gui.Extensions;

namespace Solvelia.SSLVPN.Gui.Pages.Settings.SettingsTabs;

internal abstract class AppearanceTabControlBaseVm : VmBaseWithSettings
{
	private readonly ApplicationStore _applicationStore;

	/// <summary>
	/// Factory for the language display names, called again on every settings change so the list
	/// can follow the current UI language.
	/// </summary>
	private readonly Func<IList<string>> _createLanguageList;

	private IList<string> _languageList;

	/// <summary>
	/// True only when none of the four settings is Custom in the profile, meaning the profile fixes
	/// all of them.
	/// </summary>
	public bool AdminInfoTextVisible => !IsStartMinimalGuiVisible && !IsShowPopupVisible && !IsDarkmodeVisible && !IsLanguageVisible;

	public abstract bool IsStartMinimalGuiVisible { get; }

	public bool IsCheckedStartMinimalGui
	{
		get
		{
			return Settings.StartMinimalGui;
		}
		set
		{
			SetSettings(ExceptionCallback, ("StartMinimalGui", value));
		}
	}

	/// <summary>
	/// Portable installs show the encrypted-setting message, and all other installs show the
	/// cloud-controlled message.
	/// </summary>
	public string ToolTipText
	{
		get
		{
			if (!IsPortable)
			{
				return ErrorCode.SETTING_CLOUD_CONTROLLED.GetErrorString();
			}
			return ErrorCode.SETTING_ENCRYPTED.GetErrorString();
		}
	}

	public bool IsStartMinimalChangable => !IsStartMinimalGuiVisible;

	public bool IsShowPopupChangable => !IsShowPopupVisible;

	public bool IsDarkmodeChangable => !IsDarkmodeVisible;

	public bool IsLanguageChangable => !IsLanguageVisible;

	/// <summary>
	/// Returns 0.5 when the profile fixes the setting (not Custom) and 1.0 otherwise. The three
	/// opacity properties below follow the same rule.
	/// </summary>
	public double StartMinimalOpacity
	{
		get
		{
			if (!IsStartMinimalGuiVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double ShowPopupOpacity
	{
		get
		{
			if (!IsShowPopupVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double DarkmodeOpacity
	{
		get
		{
			if (!IsDarkmodeVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	public double LanguageOpacity
	{
		get
		{
			if (!IsLanguageVisible)
			{
				return 0.5;
			}
			return 1.0;
		}
	}

	/// <summary>
	/// With no profile loaded, every setting counts as user-editable and is reported as visible.
	/// </summary>
	public bool IsShowPopupVisible => ProfileSettings == null || ProfileSettings.Popup == SettingsType.Custom;

	public bool IsCheckedPopup
	{
		get
		{
			return Settings.Popup;
		}
		set
		{
			SetSettings(ExceptionCallback, ("Popup", value));
		}
	}

	public bool IsDarkmodeVisible => ProfileSettings == null || ProfileSettings.DisplayMode == DisplayType.Custom;

	/// <summary>
	/// Maps the two-state check box onto DisplayMode, so unchecking always stores Light.
	/// </summary>
	public bool IsCheckedDark
	{
		get
		{
			return Settings.Display == DisplayMode.Dark;
		}
		set
		{
			if (value)
			{
				SetSettings(ExceptionCallback, ("Display", DisplayMode.Dark));
			}
			else
			{
				SetSettings(ExceptionCallback, ("Display", DisplayMode.Light));
			}
		}
	}

	public bool IsLanguageVisible => ProfileSettings == null || ProfileSettings.Language == LanguageType.Custom;

	public IList<string> LanguageList => _languageList;

	public object SelectedLanguageItem
	{
		get
		{
			// Returns the LanguageList display name that maps to the current setting, or the enum
			// name when none matches. SetLanguage compares the incoming value against this string.
			foreach (string item in _languageList)
			{
				if (GetLanguageCulture(item) == Settings.Language)
				{
					return item;
				}
			}
			return Settings.Language.ToString();
		}
		set
		{
			SetLanguage(value);
		}
	}

	public AppearanceTabControlBaseVm(IAppSettingsHandler appSettingsHandler, ApplicationStore applicationStore, Func<IList<string>> createLanguageList)
		: base(appSettingsHandler, applicationStore)
	{
		_applicationStore = applicationStore;
		_createLanguageList = createLanguageList;
		// The list is built before subscribing, so SelectedLanguageItem never iterates a null
		// list.
		_languageList = _createLanguageList();
		RegisterEvents();
	}

	private void RegisterEvents()
	{
		_applicationStore.AppSettingsChanged += OnAppSettingsChanged;
	}

	public void UnregisterEvents()
	{
		_applicationStore.AppSettingsChanged -= OnAppSettingsChanged;
	}

	private void OnAppSettingsChanged()
	{
		// The list is rebuilt before SelectedLanguageItem is announced, so the getter matches
		// against the names for the new settings.
		_languageList = _createLanguageList();
		OnPropertyChanged("LanguageList");
		OnPropertyChanged("IsCheckedPopup");
		OnPropertyChanged("IsCheckedDark");
		OnPropertyChanged("SelectedLanguageItem");
	}

	/// <summary>
	/// Receives failures from SetSettings, and its body is empty, so those failures are not
	/// surfaced here.
	/// </summary>
	private void ExceptionCallback(Exception exception)
	{
	}

	/// <summary>
	/// Ignores null, a value equal to the display string already selected, an empty string, and any
	/// name GetLanguageCulture does not know. Only a recognised name such as "German" writes the
	/// Language key, in that case as LanguageCulture.Deutsch.
	/// </summary>
	private void SetLanguage(object value)
	{
		if (value == null)
		{
			return;
		}
		object selectedLanguageItem = SelectedLanguageItem;
		if (selectedLanguageItem != null && selectedLanguageItem.Equals(value.ToString()))
		{
			return;
		}
		string text = value.ToString();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		LanguageCulture? languageCulture = GetLanguageCulture(text);
		if (languageCulture.HasValue)
		{
			SetSettings(ExceptionCallback, ("Language", languageCulture));
		}
	}

	/// <summary>
	/// The comparison is exact and case-sensitive. "Englisch" maps to English, while "english" or
	/// "GERMAN" return null.
	/// </summary>
	private LanguageCulture? GetLanguageCulture(string language)
	{
		if (language.Equals("Deutsch") || language.Equals("German"))
		{
			return LanguageCulture.Deutsch;
		}
		if (language.Equals("English") || language.Equals("Englisch"))
		{
			return LanguageCulture.English;
		}
		if (language.Equals("System"))
		{
			return LanguageCulture.System;
		}
		return null;
	}

	public override void Dispose()
	{
		// Unsubscribes before the base cleanup so no settings change reaches a disposed instance.
		UnregisterEvents();
		base.Dispose();
	}
}
