using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.Settings;

/// <summary>
/// Activates a licence: the key is checked against the email it was issued for, and a valid one is
/// written to the user's licence file.
/// </summary>
internal partial class ActivateLicenseDialogViewModel : ObservableValidatorExt
{
    private readonly LicenseManager _licenseManager;
    private readonly MwAppSettings _settings;

    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Email is required.")]
    private string? _email;

    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "License key is required."), CustomValidation(typeof(ActivateLicenseDialogViewModel), nameof(ValidateLicenseKey))]
    private string? _licenseKey;

    public ActivateLicenseDialogViewModel(LicenseManager licenseManager, MwAppSettings settings)
    {
        _licenseManager = licenseManager;
        _settings = settings;

        // Prefilled from the last successful activation, without raising validation.
        var lastValidation = licenseManager.LastSuccessfulValidationAttempt;
        if (lastValidation?.License is not null)
        {
            _email = lastValidation.License.Email;
            _licenseKey = lastValidation.LicenseKey;
        }

        PropertyChanged += ActivateLicenseDialogViewModel_PropertyChanged;
    }

    public static ValidationResult? ValidateLicenseKey(string? licenseKey, ValidationContext context)
    {
        var viewModel = (ActivateLicenseDialogViewModel)context.ObjectInstance;
        var result = viewModel._licenseManager.Validate(licenseKey!, viewModel.Email!);
        return result.Status == LicenseStatus.VALID ? ValidationResult.Success : new ValidationResult(result.ValidationMsg);
    }

    [RelayCommand]
    private void Activate()
    {
        Validate();
        if (HasErrors)
        {
            return;
        }

        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_settings.UserLicenseFile)!);
        _licenseManager.ValidateAndCreateLicense(LicenseKey!, Email!, _settings.UserLicenseFile);
        if (_licenseManager.IsValid())
        {
            WeakReferenceMessenger.Default.Send(new LicenseActivatedMessage());
        }
    }

    private void ActivateLicenseDialogViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The key is valid only for its email, so a changed email checks the key again.
        if (e.PropertyName == nameof(Email) && LicenseKey.IsNotEmpty())
        {
            ValidateProperty(LicenseKey, nameof(LicenseKey));
        }
    }
}
