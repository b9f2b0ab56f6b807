/*
 * Drives the license login window: the user enters an email and a license key, and the key is
 * checked against LicenseValidationManager before activation writes the license. EnterLicense and
 * the Email setter both feed ValidateLicenseKey, which sets ErrorMessage and derives
 * IsValidLicense from it. Activate acts only when IsValidLicense is true, then asks the manager to
 * validate and create the license file and raises IsActivated. Activation state is not cached here
 * but read from the manager on each access.
 */
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Views;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class LoginViewModel : WindowViewModel
    {
        private string email;
        private string licenseKey;
        private string errorMessage;
        /// <summary>
        /// Set only by ValidateLicenseKey, and it gates Activate.
        /// </summary>
        private bool isValidLicense;

        public LoginViewModel()
        {
            EnterLicenseCommand = new CommandDelegate(EnterLicense);
            ActivateCommand = new CommandDelegate(Activate);
            GetLicenseCommand = new CommandDelegate(GetLicense);
            // Assigned to the field directly, so the window opens showing the manager's last
            // validation message, or null when there was no attempt.
            errorMessage = DependencyManager.Find<LicenseValidationManager>().LastValidationAttempt?.ValidationMsg;
        }

        public void Activate()
        {
            if (IsValidLicense)
            {
                // Email is re-validated because it may have been cleared after the key was
                // checked.
                Validate();
                if (HasErrors)
                {
                    ErrorMessage = GetErrors().First();
                }
                else
                {
                    ErrorMessage = null;
                    if (ValidateAndCreate())
                    {
                        // IsActivated reads the manager live, so the view must be told to query it
                        // again.
                        OnPropertyChanged(nameof(IsActivated));
                    }
                }
            }
        }

        public void GetLicense()
        {
            Process.Start("https://www.packager-vendor.example/pricing");
        }

        public void EnterLicense()
        {
            LicenseKeyViewModel licenseKeyViewModel = new LicenseKeyViewModel();
            WindowManager.CreateWindow<LicenseKeyWindow>(licenseKeyViewModel, ShowInTaskBar: true);
            // The stored key prefills the dialog; it is set after the window is created and before
            // it is shown modally.
            licenseKeyViewModel.LicenseKey = licenseKey;
            licenseKeyViewModel.ShowModalWindow();

            // An empty key from the dialog leaves the stored key and IsValidLicense unchanged.
            if (licenseKeyViewModel.LicenseKey.IsNotEmpty())
            {
                licenseKey = licenseKeyViewModel.LicenseKey;
                ValidateLicenseKey(licenseKey);
            }
        }

        private void ValidateLicenseKey(string keyToValidate)
        {
            // With a missing email, the manager is not asked and the first attribute error is
            // shown instead.
            Validate();

            if (HasErrors)
            {
                ErrorMessage = GetErrors().First();
            }
            else
            {
                LicenseValidationResult result = DependencyManager.Find<LicenseValidationManager>().Validate(keyToValidate, Email);
                // A VALID status without a License object still counts as a failure.
                if (result.License != null && result.Status == LicenseStatus.VALID)
                {
                    ErrorMessage = null;
                }
                else
                {
                    ErrorMessage = result.ValidationMsg;
                }
            }

            // True exactly when no message was set, so any error path above blocks Activate.
            IsValidLicense = ErrorMessage.IsEmpty();
        }

        private bool ValidateAndCreate()
        {
            LicenseValidationManager manager = DependencyManager.Find<LicenseValidationManager>();
            // Success is judged by asking IsValid afterwards, not by any result from this call.
            manager.ValidateAndCreateLicense(licenseKey, Email, MpFilesAndDirectories.AppDataLicensePath);

            return manager.IsValid();
        }

        public ICommand EnterLicenseCommand { get; private set; }
        public ICommand ActivateCommand { get; private set; }
        public ICommand GetLicenseCommand { get; private set; }

        [PropertyValidator(nameof(Email), Validator = typeof(FieldRequiredValidator), Error = "Email is required")]
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                SetProperty(ref email, value);

                // Changing the email re-checks an already entered key, since validation depends on
                // both.
                if (licenseKey.IsNotEmpty())
                {
                    ValidateLicenseKey(licenseKey);
                }
            }
        }

        public bool IsActivated
        {
            get
            {
                return DependencyManager.Find<LicenseValidationManager>().IsValid();
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                SetProperty(ref errorMessage, value);
                // IsErrorMessageVisible is computed from the field, so it needs its own change
                // notification.
                OnPropertyChanged(nameof(IsErrorMessageVisible));
            }
        }

        public bool IsErrorMessageVisible => errorMessage.IsNotEmpty();

        public bool IsValidLicense
        {
            get
            {
                return isValidLicense;
            }
            private set
            {
                SetProperty(ref isValidLicense, value);
            }
        }
    }
}
