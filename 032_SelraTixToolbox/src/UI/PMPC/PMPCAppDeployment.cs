/*
 * Models an app's deployment settings: installer file, silent install and uninstall parameters,
 * install context, architecture, an optional MSI product code and conflicting process names.
 * Data-annotation rules report errors as most of these properties change. Edit shows a copy in a
 * dialog and, on the primary result, writes the edited values back through the property setters.
 * The product code rule depends on IsProductCodeRequired, so toggling that flag revalidates the
 * code. Architecture and install context choices come from two static lists shared by all
 * instances.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using pmpc.appcatbroker.client;
using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.PMPC
{
    internal partial class PMPCAppDeployment : ObservableValidatorExt
    {
        /// <summary>
        /// Fixed choice lists built once in the static constructor; being immutable, no instance
        /// can change what the others offer.
        /// </summary>
        private static readonly ImmutableList<RequirementArchitecture> ArchitectureConfig;
        private static readonly ImmutableList<InstallationBehavior> InstallContextConfig;

        private readonly IDialogManager _dialogManager;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Primary installer file is required.")]
        private string _primaryInstallerFile;

        /// <summary>
        /// Required rejects null, empty and whitespace values, and StringLength rejects 1 character
        /// or more than 2048; for example "/S" with 2 characters passes.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Silent install parameters are required.")]
        [StringLength(2048, MinimumLength = 2, ErrorMessage = "Silent install parameters must be 2 to 2048 characters.")]
        private string _silentInstallParams;

        [ObservableProperty]
        private string _silentUninstallParams;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Install context is required.")]
        private InstallationBehavior? _installContext;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Architecture is required.")]
        private RequirementArchitecture? _architecture;

        /// <summary>
        /// Raises a change for MsiProductCode as well, so bindings to the code refresh when this
        /// flag flips.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(MsiProductCode))]
        private bool _isProductCodeRequired;

        /// <summary>
        /// Valid when IsProductCodeRequired is false, or when the value is a GUID in D or B format.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [RequiredIfProductCodeRequired]
        private string _msiProductCode;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [RequireExeIfNotEmpty]
        private string[] _conflictingProcesses;

        [ObservableProperty]
        private bool _isInstallContextEditable;

        [ObservableProperty]
        private bool _isArchitectureEditable;

        /*
         *  Static Constructor
         */
        static PMPCAppDeployment()
        {
            ArchitectureConfig = ([
                RequirementArchitecture.X64,
                RequirementArchitecture.Arm64,
                RequirementArchitecture.X64OrArm64,
                RequirementArchitecture.X86,
                RequirementArchitecture.X64OrX86,
                RequirementArchitecture.All]);

            InstallContextConfig = ([
                InstallationBehavior.System,
                InstallationBehavior.User,
                InstallationBehavior.UserOrSystem
                ]);
        }

        /*
         *  Constructors
         */
        public PMPCAppDeployment(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            _isInstallContextEditable = true;
            _isArchitectureEditable = true;
        }

        public PMPCAppDeployment(PMPCAppDeployment self)
        {
            // Fields are assigned directly, bypassing the generated setters, so the copy is built
            // without change notifications or validation runs.
            _dialogManager = self._dialogManager;

            _primaryInstallerFile = self._primaryInstallerFile;
            _silentInstallParams = self._silentInstallParams;
            _silentUninstallParams = self._silentUninstallParams;
            _installContext = self._installContext;
            _architecture = self._architecture;
            _isProductCodeRequired = self._isProductCodeRequired;
            _msiProductCode = self._msiProductCode;
            _conflictingProcesses = self._conflictingProcesses;
            _isInstallContextEditable = self._isInstallContextEditable;
            _isArchitectureEditable = self._isArchitectureEditable;
        }

        /*
         *  Properties
         */
        public ImmutableList<RequirementArchitecture> ArchitectureValues { get => ArchitectureConfig; }

        public ImmutableList<InstallationBehavior> InstallContextValues { get => InstallContextConfig; }

        partial void OnIsProductCodeRequiredChanged(bool value)
        {
            // The code's validity depends on this flag, so without this call an error from the
            // earlier flag value would stay shown, or a now-required empty code would go
            // unreported until the code itself changes.
            ValidateProperty(MsiProductCode, nameof(MsiProductCode));
        }

        /*
         *  Validation
         */
        public static ValidationResult ValidateMsiProductCode(object? value, ValidationContext context)
        {
            //  Ignore validation when not required
            if (((PMPCAppDeployment)context.ObjectInstance).IsProductCodeRequired == false)
            {
                return ValidationResult.Success!;
            }

            //  Required
            var resultRequired = new RequiredAttribute()
            {
                ErrorMessage = "MSI product code is required."

            }.GetValidationResult(value, context);

            // RequiredAttribute fails null and empty or whitespace-only strings; its result is
            // returned with its message unchanged.
            if (resultRequired != ValidationResult.Success)
            {
                return resultRequired;
            }

            //  GUID
            if (value is string str)
            {
                // D is the hyphenated 36-character form and B the same wrapped in braces; any
                // other form, such as 32 digits without hyphens, falls through to the error.
                if (Guid.TryParseExact(str, "D", out _) || Guid.TryParseExact(str, "B", out _))
                {
                    return ValidationResult.Success!;
                }
            }

            return new ValidationResult("Valid MSI product code is required.");
        }

        /// <summary>
        /// Derives from RequiredAttribute to reuse its null and empty check through base.IsValid;
        /// the validated object must be a PMPCAppDeployment, as the cast assumes.
        /// </summary>
        private class RequiredIfProductCodeRequiredAttribute : RequiredAttribute
        {
            protected override ValidationResult? IsValid(object? value, ValidationContext context)
            {
                var errMsg = "MSI product code is required.";

                //  Ignore validation when not required
                if (((PMPCAppDeployment)context.ObjectInstance).IsProductCodeRequired == false)
                {
                    return ValidationResult.Success!;
                }

                //  Required
                if (base.IsValid(value, context) != ValidationResult.Success)
                {
                    // A missing code yields "MSI product code is required."; a non-GUID code later
                    // yields the same text prefixed with "Valid ".
                    return new ValidationResult(errMsg);
                }

                //  GUID
                if (value is string str)
                {
                    if (Guid.TryParseExact(str, "D", out _) ||
                        Guid.TryParseExact(str, "B", out _))
                    {
                        return ValidationResult.Success!;
                    }
                }

                return new ValidationResult("Valid " + errMsg);
            }
        }

        /// <summary>
        /// Despite deriving from RequiredAttribute, this rule never demands a value: null, a
        /// non-array value and an empty array all pass.
        /// </summary>
        private class RequireExeIfNotEmptyAttribute : RequiredAttribute
        {
            protected override ValidationResult? IsValid(object? value, ValidationContext context)
            {
                string errorMessage = "Process names must include extension \".exe\".";

                if (value is not string[] { } processNames)
                {
                    return ValidationResult.Success;
                }

                if (processNames is not { Length: > 0 })
                {
                    return ValidationResult.Success;
                }

                // Each name must end with ".exe", ignoring case; the first one that does not fails
                // the whole list, so ["setup.EXE", "helper"] fails on "helper".
                foreach (var processName in processNames)
                {
                    if (!processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        return new ValidationResult(errorMessage);
                    }
                }

                return ValidationResult.Success;
            }
        }

        /*
         *  Commands
         */
        [RelayCommand]
        private async Task Edit()
        {
            // The dialog edits a copy, so cancelling it leaves this instance unchanged.
            var editedModel = new PMPCAppDeployment(this);
            editedModel.Validate();

            var result = await _dialogManager.ShowDialogAsync(editedModel);

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                // Values return through the setters, so notifications and validation fire here;
                // IsProductCodeRequired is set before MsiProductCode, so the new code is checked
                // against the new flag.
                this.SilentInstallParams = editedModel.SilentInstallParams;
                this.SilentUninstallParams = editedModel.SilentUninstallParams;
                this.InstallContext = editedModel.InstallContext;
                this.Architecture = editedModel.Architecture;
                this.IsProductCodeRequired = editedModel.IsProductCodeRequired;
                this.MsiProductCode = editedModel.MsiProductCode;
                this.ConflictingProcesses = editedModel.ConflictingProcesses;
            }
        }
    }
}
