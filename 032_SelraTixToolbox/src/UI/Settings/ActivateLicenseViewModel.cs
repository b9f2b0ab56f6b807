/*
 * Holds the email and license key for activation and checks the key against the license manager
 * using the current email. The constructor pre-fills both fields from the last successful
 * validation. Editing the email re-validates a non-empty key, because whether a key is valid
 * depends on the email. Activate validates all properties and creates the license only when no
 * errors remain.
 */
using SelraTix.Licensing;
using SelraTix.Toolbox.Config;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace SelraTix.Toolbox.UI.Settings;

public partial class ActivateLicenseViewModel : ObservableValidatorExt
{
    private readonly LicenseManager _licenseManager;
    private readonly MptAppSettings _mptAppSettings;

    public ActivateLicenseViewModel(LicenseManager licenseManager, MptAppSettings mptAppSettings)
    {
        _licenseManager     = licenseManager;
        _mptAppSettings     = mptAppSettings;

        var lvr = licenseManager.LastSuccessfulValidationAttempt;
        if (lvr != null && lvr.License != null)
        {
            // Setting the backing fields directly raises no change notifications or validation
            // while the object is being constructed.
            _email      = lvr.License.Email;
            _licenseKey = lvr.LicenseKey;
        }

        this.PropertyChanged += ActivateLicenseViewModel_PropertyChanged;
    }

    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Email is required.")]
    private string _email;

    [ObservableProperty, NotifyDataErrorInfo, Required (ErrorMessage = "License key is required."), CustomValidation(typeof(ActivateLicenseViewModel), nameof(ValidateLicenseKey))]
    private string _licenseKey;


    public static ValidationResult ValidateLicenseKey(string licenseKey, ValidationContext context)
    {
        var thisObj = (ActivateLicenseViewModel)context.ObjectInstance;
        // The key is checked together with the current Email, so the same key can pass or fail
        // depending on the email entered.
        var lvr     = thisObj._licenseManager.Validate(licenseKey, thisObj.Email);
        
        if (lvr.Status == LicenseStatus.VALID)
            return ValidationResult.Success;

        return new ValidationResult(lvr.ValidationMsg);
    }

    [RelayCommand]
    private void Activate()
    {
        Validate();
        if (HasErrors)
            return;

        // This line runs only when both fields have passed validation, including the key check in
        // ValidateLicenseKey.
        _licenseManager.ValidateAndCreateLicense(LicenseKey, Email, MptAppSettings.UserLicensePath);
    }

    void ActivateLicenseViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Email) && LicenseKey.IsNotEmpty())
            ValidateProperty(LicenseKey, nameof(LicenseKey));
    }
}
