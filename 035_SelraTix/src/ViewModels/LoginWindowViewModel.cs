/*
 * Drives the license activation window. EnterLicense gets a key from a modal dialog, and
 * ValidateLicenseKey checks it together with Email through LicenseManager, which sets ErrorMessage
 * and IsValidLicense. Activate then creates the license file, publishes LicenseActivatedEvent when
 * the license is valid, and closes the window. Changing Email validates an already entered key
 * again.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Logging;
using SelraTix.UI.Common;
using SelraTix.Views;
using System.Windows.Input;
using SelraTix.Tpw.Explorer;
using System.Linq;


namespace SelraTix.ViewModels {
    public class LoginWindowViewModel : WindowViewModel {

        private string email;
        private string licenseKey;
        private string errorMessage;
        private bool isValidLicense;

        public LoginWindowViewModel() {            
            EnterLicenseCommand = new CommandDelegate(EnterLicense);            
            ActivateCommand = new CommandDelegate(Activate);
            GetLicenseCommand = new CommandDelegate(GetLicense);
            // The window opens with the message from the last validation attempt, or none if there
            // was no attempt.
            errorMessage = DependencyManager.Find<LicenseManager>().LastValidationAttempt?.ValidationMsg;
        }

        /// <summary>
        /// Opens the fixed pricing page through ExplorerWrapper.
        /// </summary>
        public void GetLicense() {
            ExplorerWrapper.OpenWebExplorer("https://www.vendor-site.example/pricing");
        }

        /// <summary>
        /// Does nothing until a key has passed ValidateLicenseKey. A property error, such as a
        /// missing email, shows its first message and keeps the window open. Otherwise the window
        /// closes whether or not the license was created.
        /// </summary>
        public void Activate() {
            if (IsValidLicense) {
                Validate();

                if (HasErrors) {
                    ErrorMessage = GetErrors().First();
                    return;               
                }

                ErrorMessage = null;
                if (ValidateAndCreate()) {
                    OnPropertyChanged("IsActivated");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new LicenseActivatedEvent());
                }

                CloseWindow();
            }
        }

        /// <summary>
        /// The dialog is prefilled with the current key. An empty result keeps the previous key and
        /// its validation state.
        /// </summary>
        public void EnterLicense() {
            var viewModel = new LicenseKeyViewModel();
            WindowManager.CreateWindow<LicenseKeyWindow>(viewModel, false, false);

            viewModel.LicenseKey = licenseKey;
            viewModel.ShowModalWindow();

            if (viewModel.LicenseKey.IsNotEmpty()) {
                licenseKey = viewModel.LicenseKey;
                ValidateLicenseKey(licenseKey);
            }
        }

        /// <summary>
        /// Property errors take precedence over the license check. A key counts as valid only when
        /// a license object comes back with status VALID. IsValidLicense is then derived from
        /// whether any error message remains.
        /// </summary>
        private void ValidateLicenseKey(string keyToValidate) {
            Validate();

            if (HasErrors) {
                ErrorMessage = GetErrors().First();
            }
            else {
                var validationResult = DependencyManager.Find<LicenseManager>().Validate(keyToValidate, Email);
                if (validationResult.License != null && validationResult.Status == LicenseStatus.VALID) {
                    ErrorMessage = null;
                }
                else {
                    ErrorMessage = validationResult.ValidationMsg;
                }
            }

            IsValidLicense = ErrorMessage.IsEmpty();            
        }

        /// <summary>
        /// Writes the license to the app-data license path and reports whether LicenseManager now
        /// holds a valid license.
        /// </summary>
        private bool ValidateAndCreate() {
            var licMan = DependencyManager.Find<LicenseManager>();
            licMan.ValidateAndCreateLicense(licenseKey, Email, MpFilesAndDirectories.AppDataLicensePath);
            return licMan.IsValid();
        }

        public ICommand EnterLicenseCommand { get; private set; }
        public ICommand ActivateCommand { get; private set; }
        public ICommand GetLicenseCommand { get; private set; }

        [PropertyValidator("Email", Validator = typeof(FieldRequiredValidator), Error = "Email is required")]
        public string Email {
            get {
                return email;
            }

            set {
                SetProperty(ref email, value, "Email");

                // Validation runs after the new email is stored, so the key is checked against
                // that new email.
                if (licenseKey.IsNotEmpty()) {
                    ValidateLicenseKey(licenseKey);
                }
            }
        }

        public bool IsActivated {
            get {
                return DependencyManager.Find<LicenseManager>().IsValid();
            }
        }

        public string ErrorMessage {
            get {
                return errorMessage;
            }

            // IsErrorMessageVisible derives from this field, so its change is raised here too.
            private set {
                SetProperty(ref errorMessage, value, "ErrorMessage");
                OnPropertyChanged("IsErrorMessageVisible");
            }
        }

        public bool IsErrorMessageVisible {
            get {
                return errorMessage.IsNotEmpty();
            }
        }

        public bool IsValidLicense {
            get {
                return isValidLicense;
            }

            private set {
                SetProperty(ref isValidLicense, value, "IsValidLicense");
            }
        }
    }
}
