/*
 * Backs a dialog that compares the identity values of a previous installer package with those of a
 * current one before an upgrade is added. The constructor rejects a previous package that lacks a
 * product code, a package code or a parseable product version. It keeps the old values read-only
 * and copies the current ones into editable properties. Attribute validators require the product
 * and package codes to differ from the old ones and the version to have at most three parts and be
 * higher; they expect the upgrade code to match. Each rule has a corrective command that is
 * enabled while its property has errors. FixAll runs those commands, and Add sets Confirmed before
 * closing.
 */
namespace SelraTix.UI.Upgrade
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using SelraTix.Commons;
    using SelraTix.Database;
    using SelraTix.Presentation;

    public class ImportUpgradeViewModel : WindowViewModel
    {
        /// <summary>
        /// Values from the previous package, fixed at construction and read by the validators
        /// through the Old* properties.
        /// </summary>
        private readonly    string    oldProductCode;
        private readonly    string    oldPackageCode;
        private readonly    string    oldUpgradeCode;
        private readonly    string    oldProductVersion;
        private readonly    string    oldMSIText;
        private readonly    string    newMSIText;
        /// <summary>
        /// Set only by Add; Cancel closes the window with it still false.
        /// </summary>
        private             bool      confirmed;
        /// <summary>
        /// Editable values, seeded from the current package.
        /// </summary>
        private             string    productCode;
        private             string    packageCode;
        private             string    upgradeCode;
        private             string    productVersion;

        /// <summary>
        /// The old values are checked before any field is set. The previous upgrade code is not
        /// required and may be empty. The current package's values are taken as they are and
        /// assigned straight to the fields, not through the validating setters.
        /// </summary>
        public ImportUpgradeViewModel(MsiDatabase old, MsiDatabase current)
        {
            string productCode  = old.GetProperty("ProductCode").SafeToString();
            if (productCode.IsEmpty())
            {
                throw new AppRuntimeException(
                    "Product code missing for the package. Please verify the package contains a valid product code before proceeding with the upgrade.");
            }

            string packageCode = old.SummaryInfo.PackageCode;
            if (packageCode.IsEmpty())
            {
                throw new AppRuntimeException(
                    "Package code missing for the package. Please verify the package contains a valid package code before proceeding with the upgrade.");
            }

            string productVersion = old.GetProperty("ProductVersion").SafeToString();
            if (productVersion.IsEmpty())
            {
                throw new AppRuntimeException(
                    "Product version missing for the package. Please verify the package contains a valid product version before proceeding with the upgrade.");
            }

            // Parsing the version here lets IncreaseOldVersion call Version.Parse later without
            // failing. TryParse needs at least two parts, so "1" is rejected while "1.0" passes.
            if (!System.Version.TryParse(productVersion, out _))
            {
                throw new AppRuntimeException(
                    "Invalid product version format. Please verify the package contains a valid product version before proceeding with the upgrade.");
            }

            string upgradeCode = old.GetProperty("UpgradeCode").SafeToString();

            this.oldProductCode    = productCode;
            this.oldPackageCode    = packageCode;
            this.oldUpgradeCode    = upgradeCode;
            this.oldProductVersion = productVersion;

            this.oldMSIText = "Previous MSI (" + Path.GetFileName(old.MsiFilePath) + ")";

            this.productCode    = current.GetProperty("ProductCode").SafeToString();
            this.packageCode    = current.SummaryInfo.PackageCode;
            this.upgradeCode    = current.GetProperty("UpgradeCode").SafeToString();
            this.productVersion = current.GetProperty("ProductVersion").SafeToString();

            this.newMSIText = "Current MSI (" + Path.GetFileName(current.MsiFilePath) + ")";

            this.AddCommand = new CommandDelegate(this.Add, this.CanAdd);
            this.CancelCommand = new CommandDelegate(this.Cancel);

            this.GenerateGuidForProductCodeCommand = new CommandDelegate(this.GenerateGuidForProductCode, this.CanGenerateGuidForProductCode);
            this.GenerateGuidForPackageCodeCommand = new CommandDelegate(this.GenerateGuidForPackageCode, this.CanGenerateGuidForPackageCode);
            this.UseOldUpgradeCodeCommand = new CommandDelegate(this.UseOldUpgradeCode, this.CanUseOldUpgradeCode);
            this.IncreaseOldVersionCommand = new CommandDelegate(this.IncreaseOldVersion, this.CanIncreaseOldVersion);
            this.FixAllCommand = new CommandDelegate(this.FixAll, this.CanFixAll);
        }

        public ICommand AddCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand GenerateGuidForProductCodeCommand { get; }
        public ICommand GenerateGuidForPackageCodeCommand { get; }
        public ICommand UseOldUpgradeCodeCommand { get; }
        public ICommand IncreaseOldVersionCommand { get; }
        public ICommand FixAllCommand { get; }

        [PropertyValidator(nameof(ProductCode), Validator = typeof(FieldRequiredValidator), Error = "Product code is required.", UpdateSourceOnError = true)]  // Required
        [PropertyValidator(nameof(ProductCode), Validator = typeof(ProductCodeValidator), Error = "Product code must be unique for each package.", UpdateSourceOnError = true)] // Must be different from previous
        public string ProductCode
        {
            get => this.productCode;
            set => this.SetPropertyWithValidaton(ref this.productCode, value);
        }

        [PropertyValidator(nameof(PackageCode), Validator = typeof(FieldRequiredValidator), Error = "Package code is required.", UpdateSourceOnError = true)]    // Required
        [PropertyValidator(nameof(PackageCode), Validator = typeof(PackageCodeValidator), Error = "Package code must be unique for each package.", UpdateSourceOnError = true)] // Must be different from previous
        public string PackageCode
        {
            get => this.packageCode;
            set => this.SetPropertyWithValidaton(ref this.packageCode, value);
        }

        [PropertyValidator(nameof(UpgradeCode), Validator = typeof(FieldRequiredValidator), Error = "Upgrade code is required.", UpdateSourceOnError = true)]  // Required
        [PropertyValidator(nameof(UpgradeCode), Validator = typeof(UpgradeCodeValidator), Error = "It is recommended to use the same upgrade code as previous package.", UpdateSourceOnError = true)] // Should be the same as previous
        public string UpgradeCode
        {
            get => this.upgradeCode;
            set => this.SetPropertyWithValidaton(ref this.upgradeCode, value);
        }

        /// <summary>
        /// All three validators pass on empty input, so only FieldRequiredValidator reports an
        /// empty version; on non-empty input the format and higher-version rules add their own
        /// messages.
        /// </summary>
        [PropertyValidator(nameof(ProductVersion), Validator = typeof(FieldRequiredValidator), Error = "Package version is required.", UpdateSourceOnError = true)]  // Required
        [PropertyValidator(nameof(ProductVersion), Validator = typeof(VersionFormatValidator), Error = "The format of the string should be as follows: \"Major.Minor.Build\". \"Major.Minor.Build.Revision\" is not supported.", UpdateSourceOnError = true)]    // Version format Major.Minor.Build
        [PropertyValidator(nameof(ProductVersion), Validator = typeof(HigherVersionValidator), Error = "Product version must be higher than in previous package.", UpdateSourceOnError = true)] // Must be different + higher from previous
        public string ProductVersion
        {
            get => this.productVersion;
            set => this.SetPropertyWithValidaton(ref this.productVersion, value);
        }

        /// <summary>
        /// OldMSIText returns the previous package's label and NewMSIText the current one's; the
        /// window binds them by these names.
        /// </summary>
        public string OldMSIText => this.oldMSIText;

        public string OldProductCode => this.oldProductCode;

        public string OldPackageCode => this.oldPackageCode;

        public string OldUpgradeCode => this.oldUpgradeCode;

        public string OldProductVersion => this.oldProductVersion;

        public string NewMSIText => this.newMSIText;

        public bool Confirmed
        {
            get => this.confirmed;
            private set => this.SetProperty(ref this.confirmed, value);
        }

        /// <summary>
        /// Validate re-runs the rules. Here, confirmation is stopped only by an upgrade-code error
        /// whose text does not start with "It is recommended". UpgradeCodeValidator's message does
        /// start that way, so a mismatched upgrade code is accepted as a warning. Rewording that
        /// message would make a mismatch block Add.
        /// </summary>
        private void Add()
        {
            // Re-validate
            this.Validate();

            // Accept upgrade code error if it's the only one
            if (this.HasErrors)
            {
                var upgradeCodeErrors = this.GetErrors(nameof(this.UpgradeCode));
                if (upgradeCodeErrors.IsNotEmpty())
                {
                    if (!(upgradeCodeErrors.OfType<string>().All(error => error.StartsWith("It is recommended"))))
                    {
                        return;
                    }
                }
            }

            this.Confirmed = true;
            this.CloseWindow();
        }

        /// <summary>
        /// UseOldUpgradeCodeCommand is left out, so an upgrade-code mismatch alone never disables
        /// Add. An error on the product code, package code or version enables that property's
        /// corrective command and so disables Add.
        /// </summary>
        private bool CanAdd()
        {
            // Every validator not passed must have its associated fix command
            return
                !this.GenerateGuidForProductCodeCommand.CanExecute(null) &&
                !this.GenerateGuidForPackageCodeCommand.CanExecute(null) &&
                !this.IncreaseOldVersionCommand.CanExecute(null);
        }

        private void Cancel()
        {
            this.CloseWindow();
        }

        /// <summary>
        /// Produces a braced upper-case GUID of the form "{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}";
        /// a fresh GUID makes ProductCodeValidator pass.
        /// </summary>
        private void GenerateGuidForProductCode()
        {
            this.ProductCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        }

        /// <summary>
        /// Offered only while ProductCode has errors, whether it is empty or equal to the old code;
        /// the other Can* methods follow the same pattern for their own property.
        /// </summary>
        private bool CanGenerateGuidForProductCode()
        {
            return
                this.HasErrors &&
                this.GetErrors(nameof(this.ProductCode)).IsNotEmpty();
        }

        private void GenerateGuidForPackageCode()
        {
            this.PackageCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        }

        private bool CanGenerateGuidForPackageCode()
        {
            return
                this.HasErrors &&
                this.GetErrors(nameof(this.PackageCode)).IsNotEmpty();
        }

        private void UseOldUpgradeCode()
        {
            this.UpgradeCode = this.OldUpgradeCode;
        }

        private bool CanUseOldUpgradeCode()
        {
            return
                this.HasErrors &&
                this.GetErrors(nameof(this.UpgradeCode)).IsNotEmpty();
        }

        private void IncreaseOldVersion()
        {
            var oldVersion = System.Version.Parse(this.OldProductVersion);
            if (oldVersion.Revision != -1)
            {
                this.ProductVersion = new System.Version(oldVersion.Major, oldVersion.Minor, oldVersion.Build + 1).ToString();
            }
            else if (oldVersion.Build != -1)
            {
                this.ProductVersion = new System.Version(oldVersion.Major, oldVersion.Minor, oldVersion.Build + 1).ToString();
            }
            else if (oldVersion.Minor != -1)
            {
                this.ProductVersion = new System.Version(oldVersion.Major, oldVersion.Minor + 1).ToString();
            }
        }

        private bool CanIncreaseOldVersion()
        {
            return
                this.HasErrors &&
                this.GetErrors(nameof(this.ProductVersion)).IsNotEmpty();
        }

        /// <summary>
        /// Each command runs only if it is currently enabled, so a property without errors keeps
        /// its value.
        /// </summary>
        private void FixAll()
        {
            // Generate guid for product code
            if (this.GenerateGuidForProductCodeCommand.CanExecute(null))
            {
                this.GenerateGuidForProductCodeCommand.Execute(null);
            }

            // Generate guid for package code
            if (this.GenerateGuidForPackageCodeCommand.CanExecute(null))
            {
                this.GenerateGuidForPackageCodeCommand.Execute(null);
            }

            // Use old upgrade code
            if (this.UseOldUpgradeCodeCommand.CanExecute(null))
            {
                this.UseOldUpgradeCodeCommand.Execute(null);
            }

            // Increase old version
            if (this.IncreaseOldVersionCommand.CanExecute(null))
            {
                this.IncreaseOldVersionCommand.Execute(null);
            }
        }

        /// <summary>
        /// Enabled when at least one corrective command is available, including the upgrade-code
        /// one that CanAdd ignores.
        /// </summary>
        private bool CanFixAll()
        {
            return
                this.GenerateGuidForProductCodeCommand.CanExecute(null) ||
                this.GenerateGuidForPackageCodeCommand.CanExecute(null) ||
                this.UseOldUpgradeCodeCommand.CanExecute(null) ||
                this.IncreaseOldVersionCommand.CanExecute(null);
        }


        #region Validators 

        /// <summary>
        /// Passes when the value differs from the old product code. The comparison is ordinal and
        /// case-sensitive, so "{abc}" and "{ABC}" count as different. Empty input passes and is
        /// left to FieldRequiredValidator.
        /// </summary>
        private class ProductCodeValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                return !String.Equals(((ImportUpgradeViewModel) sender).OldProductCode, objectToValidate.ToString());
            }
        }

        private class PackageCodeValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                return !String.Equals(((ImportUpgradeViewModel) sender).OldPackageCode, objectToValidate.ToString());
            }
        }

        /// <summary>
        /// This is the reverse of the code validators above: it passes only when the value equals
        /// the old upgrade code, again compared ordinally and case-sensitively.
        /// </summary>
        private class UpgradeCodeValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                return String.Equals(((ImportUpgradeViewModel) sender).OldUpgradeCode, objectToValidate.ToString());
            }
        }

        private class VersionFormatValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                // Version with 4 parts is not supported
                System.Version.TryParse(objectToValidate.ToString(), out var version);

                if (version != null && version.Revision != -1)
                {
                    return false;
                }

                return version.IsNotEmpty();
            }
        }

        /// <summary>
        /// Fails only when both versions parse and the new one is not strictly greater. Versions
        /// are compared part by part, and a missing part ranks below zero. So a new "1.2.0" passes
        /// against an old "1.2", while "1.2.3" against "1.2.3" fails.
        /// </summary>
        private class HigherVersionValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                // Parse old vesrion
                if (!System.Version.TryParse(((ImportUpgradeViewModel) sender).OldProductVersion, out var oldVersion))
                {
                    return true; // Shoud not happen since it was already parsed in the constructor
                }

                // New version
                if (!System.Version.TryParse(objectToValidate.ToString(), out var newVersion))
                {
                    return true; // Checked by VersionFormatValidator
                }

                return newVersion.CompareTo(oldVersion) > 0;
            }
        }
        #endregion
    }
}
