/*
 * Backs the enrollment information dialog: it shows tenant, company and enroll URL taken from a
 * JwtInformation and gates continuing on the user typing a confirmation word. SetHost must run
 * before the commands do anything, since it fetches the dialog from the host's services; enroll,
 * cancel and close then set the dialog result and close it. Text edits and focus arrive through
 * static events on the dialog type, and the handlers update ContinueEnabled, ContinueText and
 * TextColor and raise PropertyChanged so bindings refresh.
 */
using Microsoft.Extensions.Hosting;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Commands;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Views.DIalog;
using Solvelia.SSLVPN.EnrollmentBridge.Core;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.ViewModels.DIalog;

#pragma warning disable IDE0052 // Remove unread private members

[SupportedOSPlatform("Windows")]
public class EnrollmentInformationDialogViewModel : INotifyPropertyChanged
{
    public bool ContinueEnabled { get; set; }

    private string _tenant;
    private string _company;
    private string _url;

    public string ContinueText {
        get => _continueText;
        set {
            _continueText = value;
            OnPropertyChanged(nameof(ContinueText));
        }
    }

    private ICommand _enrollCommand;
    private ICommand _cancelCommand;
    private ICommand _closeCommand;

    private IHost _host;
    private EnrollmentInformationDialog _dialog;

    private string _continueText = "CONTINUE";
    /// <summary>
    /// Read once when the type is first used, so Application.Current must already hold a Geometry
    /// under "CloseBtn" by then.
    /// </summary>
    private static Geometry _closeBtn = (Geometry)Application.Current.Resources["CloseBtn"];

    public SolidColorBrush TextColor { get; set; } = new(Colors.LightGray);

    public event PropertyChangedEventHandler? PropertyChanged;
    public Geometry CloseBtn => _closeBtn;

    public string Tenant => _tenant;
    public string Company => _company;
    public string Url => _url;
    public ICommand EnrollCommand {
        get {
            // Created on first read and reused; the always-true predicate keeps the command
            // enabled.
            return _enrollCommand ??= new RelayCommand(x => { return true; }, p => { OnEnroll(); });
        }
    }

    public ICommand CancelCommand {
        get {
            return _cancelCommand ??= new RelayCommand(x => { return true; }, p => { OnCancel(); });
        }
    }

    public ICommand CloseCommand {
        get {
            return _closeCommand ??= new RelayCommand(x => { return true; }, p => { OnClose(); });
        }
    }

    public EnrollmentInformationDialogViewModel(IHost host)
    {
        _tenant = "No data retrieved";
        _company = "No data retrieved";
        _url = "No data retrieved";
        // The handlers are attached to static events declared on the dialog type, so text events
        // reach this instance without a reference to the dialog.
        EnrollmentInformationDialog.OnTextChangedEvent += OnTextChanged;
        EnrollmentInformationDialog.OnTextGotFocusEvent += OnTextGotFocus;
    }

    private void OnTextChanged(object sender, TextChangedEventArgs args)
    {
        if (sender is not TextBox textBox)
        { return; }

        // The color check means the word only counts after focus has reset the brush to black,
        // e.g. the initial gray "CONTINUE" does not enable; once it does, the color becomes the
        // SUCCESS resource.
        if (textBox.Text == "CONTINUE" && TextColor.ToString() == "#FF000000")
        {
            ContinueEnabled = true;
            TextColor = (SolidColorBrush)Application.Current.Resources["SUCCESS"];
        }
        else
        {
            if (textBox.Text == "CONTINUE")
            {
                // Leaves state unchanged and raises nothing when the word is already accepted.
                return;
            }
            ContinueEnabled = false;
            TextColor = new SolidColorBrush(Colors.Black);
        }

        OnPropertyChanged(nameof(ContinueEnabled));
        OnPropertyChanged(nameof(TextColor));
    }

    private void OnTextGotFocus(object sender, RoutedEventArgs e)
    {
        // Clears the box and switches to black so the user types the confirmation word from
        // scratch.
        ContinueText = string.Empty;
        TextColor = new SolidColorBrush(Colors.Black);
        OnPropertyChanged(nameof(TextColor));
        OnPropertyChanged(nameof(ContinueText));
    }

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    private void SetDialog()
    {
        if (_host is not null)
        {
            // Resolves the dialog from the host so the commands below can set its result and close
            // it.
            _dialog = _host.Services.GetRequiredService<EnrollmentInformationDialog>();
        }  
    }

    private string UrlToDomain(string url)
    {
        if (!url.Contains(':'))
        {
            return url;
        }
        
        var schemeEnd = url.IndexOf(':');
        var remainderLength = url.Length - 1 - (schemeEnd + 2);
        var remainder = url.Substring(schemeEnd + 3, remainderLength);
        var hostEnd = remainder.IndexOfAny(new[] { '/', ':' });
        if (hostEnd < 0)
        {
            return remainder;
        }
        return remainder.Substring(0, hostEnd);
    }

    private string DomainToCompany(string domain)
    {
        // Returns the label before the last dot: "vpn.acme.com" gives "acme", "acme.com" gives
        // "acme". A domain with no dot makes lastDot -1 and Substring throws.
        var lastDot = domain.LastIndexOf('.');
        var withoutTopLevel = domain.Substring(0, lastDot);
        var previousDot = withoutTopLevel.LastIndexOf('.');
        return withoutTopLevel.Substring(previousDot + 1);
    }

    private string DecodeToCompany(string msg)
    {
        var domain = UrlToDomain(msg);
        var company = DomainToCompany(domain);
        var c = char.ToUpper(company[0]);

        return $"{c}{company[1..]}";
    }

    public void SetHost(IHost host)
    {
        _host = host;
        SetDialog();
    }

    public void SetInformation(JwtInformation jwtInformation)
    {
        // Without both tenant and company the placeholders stay and only a non-empty enroll URL is
        // stored.
        if (string.IsNullOrEmpty(jwtInformation.Tenant) || string.IsNullOrEmpty(jwtInformation.Company))
        {
            if (string.IsNullOrEmpty(jwtInformation.EnrollUrl))
            {
                return;
            }

            _url = jwtInformation.EnrollUrl;
            return; 
        }

        _tenant = UrlToDomain(jwtInformation.Tenant);
        _company = DecodeToCompany(jwtInformation.Company);

        if (string.IsNullOrEmpty(jwtInformation.EnrollUrl))
        {
            return;
        }

        _url = jwtInformation.EnrollUrl;
        return;
    }

    public void OnClose()
    {
        if (_dialog is not null)
        {
            // False from close or cancel and true from enroll tell the caller of the dialog which
            // choice ended it; with no dialog set these calls do nothing.
            _dialog.DialogResult = false;
            _dialog.Close();
        }
    }

    public void OnCancel()
    {
        if (_dialog is not null)
        {
            _dialog.DialogResult = false;
            _dialog.Close();
        }
    }

    public void OnEnroll()
    {
        if (_dialog is not null)
        {
            _dialog.DialogResult = true;
            _dialog.Close();
        }
    }
}
