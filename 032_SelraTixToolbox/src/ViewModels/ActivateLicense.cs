/*
 * Backs a license activation form whose Email and LicenseKey are validated by data annotations,
 * and the key is checked by LicenseManager.Validate together with the current email. Activate
 * creates the license at the settings' user license path only when validation leaves no errors.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Toolbox.Config;
using SelraTix.WPF.Commons.Validation;

namespace SelraTix.Toolbox.ViewModels
{
    public partial class ActivateLicense : ObservableValidatorExt
    {
        private readonly LicenseManager _licenseManager;
        private readonly MptAppSettings _mptAppSettings;

        [ObservableProperty]
        [Required(ErrorMessage = "Email is required.")]
        [NotifyDataErrorInfo]
        private string? _email;

        [ObservableProperty]
        [Required(ErrorMessage = "License key is required.")]
        [CustomValidation(typeof(ActivateLicense), nameof(ValidateLicenseKey))]
        [NotifyDataErrorInfo]
        private string? _licenseKey;

        public ActivateLicense(LicenseManager licenseManager, MptAppSettings mptAppSettings)
        {
            _licenseManager = licenseManager;
            _mptAppSettings = mptAppSettings;

            var lastAttempt = licenseManager.LastSuccessfulValidationAttempt;
            if (lastAttempt?.License != null)
            {
                // Assigning the backing fields rather than the properties pre-fills the form
                // without raising change notifications or running validation during construction.
                _email = lastAttempt.License.Email;
                _licenseKey = lastAttempt.LicenseKey;
            }

            // A key's validity depends on the email it is paired with, so a non-empty key must be
            // checked again whenever the email changes.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(Email) && LicenseKey.IsNotEmpty())
                {
                    // Re-validate license key if changed email
                    ValidateProperty(LicenseKey, nameof(LicenseKey));
                }
            };
        }

        /// <summary>
        /// CustomValidation requires a public static method, so the view model is reached through
        /// the context's ObjectInstance; any status other than VALID becomes an error carrying the
        /// manager's message.
        /// </summary>
        public static ValidationResult ValidateLicenseKey(string? licenseKey, ValidationContext context)
        {
            var instance = (ActivateLicense)context.ObjectInstance;
            var validationResult = instance._licenseManager.Validate(licenseKey, instance.Email);
            if (validationResult.Status is LicenseStatus.VALID)
            {
                return ValidationResult.Success!;
            }
            return new ValidationResult(validationResult.ValidationMsg);
        }

        [RelayCommand]
        private void Activate()
        {
            Validate();
            if (HasErrors)
            {
                return;
            }

            // This line runs only when HasErrors is false, so both Required checks have passed
            // before the null-forgiving values are used.
            _licenseManager.ValidateAndCreateLicense(LicenseKey!, Email!, _mptAppSettings.UserLicensePath);
        }
    }
}
