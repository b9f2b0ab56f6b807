using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Base;

namespace MasterWrapper.UI.Settings;

/// <summary>
/// The About section: product, version and the licence's edition, type, holder and support end;
/// the licence can be changed from here.
/// </summary>
internal partial class AboutAppViewModel : ObservableObject
{
    private readonly LicenseManager _licenseManager;
    private readonly IDialogManager _dialogManager;
    private readonly Func<ActivateLicenseDialogViewModel> _activateLicenseDialogViewModelFactory;

    [ObservableProperty]
    private string? _licenseEdition;

    [ObservableProperty]
    private string? _licenseType;

    [ObservableProperty]
    private int? _licenseCount;

    [ObservableProperty]
    private string? _companyLicensedTo;

    [ObservableProperty]
    private string? _emailRegisteredTo;

    [ObservableProperty]
    private DateTime? _supportExpires;

    public AboutAppViewModel(MwAppInfo appInfo, LicenseManager licenseManager, IDialogManager dialogManager, Func<ActivateLicenseDialogViewModel> activateLicenseDialogViewModelFactory)
    {
        _licenseManager = licenseManager;
        _dialogManager = dialogManager;
        _activateLicenseDialogViewModelFactory = activateLicenseDialogViewModelFactory;
        Product = appInfo.ProductName;
        Version = appInfo.VersionDisplay;
        InitLicenseFields();
    }

    public string Product { get; }

    public string Version { get; }

    [RelayCommand]
    private async Task ChangeLicense()
    {
        await _dialogManager.ShowDialogAsync(_activateLicenseDialogViewModelFactory());
        InitLicenseFields();
    }

    private void InitLicenseFields()
    {
        var license = _licenseManager.GetLicense();
        LicenseEdition = license?.Edition switch
        {
            SelraTix.Licensing.LicenseEdition.Trial => "Trial",
            SelraTix.Licensing.LicenseEdition.Pro => "Professional",
            SelraTix.Licensing.LicenseEdition.SP => "Service Provider",
            _ => "Community",
        };
        LicenseType = license switch
        {
            null => "Community",
            { Edition: SelraTix.Licensing.LicenseEdition.Trial } => "Trial | Per-user",
            { LicenseType: SelraTix.Licensing.LicenseType.Subscription } => "Subscription | Per-user",
            _ => "Perpetual | Per-user",
        };
        LicenseCount = license?.LicenseCount;
        CompanyLicensedTo = license?.Company;
        EmailRegisteredTo = license?.Email;
        SupportExpires = license?.ExpirationDate;
    }
}
