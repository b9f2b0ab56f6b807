using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net.Http;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Specific validator for the <code>$.(msi/msix).services.n.startupType</code> property.
    /// Setting a start account that is not <code>LocalSystem</code>, <code>LocalService</code> or
    /// <code>NetworkService</code> is only supported by MSI packages.
    /// </summary>
    [ValidationMetadata(
        Name = "valid service start account",
        Description = "Specific validator for the <code>$.(msi/msix).services.n.startupType</code> property. "
            + "Setting a start account that is not <code>LocalSystem</code>, <code>LocalService</code> or <code>NetworkService</code> "
            + "is only supported by MSI packages.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidServiceStartAccountAttribute : ValidationAttribute
    {
        /// <summary>
        /// Start accounts every package type accepts; any other value is valid only in an MSI
        /// context, checked below.
        /// </summary>
        private static readonly List<ServiceStartAccount> AllowedValues = EnumString.GetValues<ServiceStartAccount>();

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null, empty or non-enum values are left to other validators, so this one only judges
            // a concrete start account.
            if (value.IsEmpty() || value is not ServiceStartAccount startAccount)
            {
                return ValidationResult.Success;
            }

            if (AllowedValues.Contains(startAccount))
            {
                return ValidationResult.Success;
            }

            // request validation from MSI package context (global level constraints)
            var msiPackage = validationContext.GetParentInstance<MsiPackage>();
            // A service declared under the MSI section may use any custom account, so the global
            // output types are not consulted.
            if (msiPackage != null)
            {
                return ValidationResult.Success;
            }

            // request validation from common package context (local context constraints)
            var mainPackage = validationContext.GetParentInstance<Package>();

            // no specific output types are configured
            if (mainPackage.OutputTypes.IsEmpty())
            {
                // With no output types configured, a custom account is accepted here.
                return ValidationResult.Success;
            }

            // only MSI output type is configured for generation that supports all custom start accounts
            if (mainPackage.OutputTypes.Count == 1 && mainPackage.OutputTypes.Contains(OutputType.Msi))
            {
                // Only when MSI is the sole output is a custom account safe; MSI plus MSIX still
                // fails, because the MSIX build would receive the same service.
                return ValidationResult.Success;
            }

            // default value must be used because MSIX packages do not support this property
            return new ValidationResult(
                $"Invalid service start account - \"{startAccount}\". "
                    + "Setting a start account that is not \"LocalSystem\", \"LocalService\" or \"NetworkService\" is only supported "
                    + "by MSI packages. Move this service declaration to MSI package-specific section.",
                validationContext.MemberName.ToSingletonList());
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.(msi).services.n.msi.startAccountPassword</code> property.
    /// Start account password cannot be set when <code>startAccount</code> is <code>LocalSystem</code>,
    /// <code>LocalService</code> or <code>NetworkService</code>. Use custom start account value instead.
    /// </summary>
    [ValidationMetadata(
        Name = "valid start account password",
        Description = "Specific validator for the <code>$.(msi).services.n.msi.startAccountPassword</code> property. "
            + "Start account password cannot be set when <code>startAccount</code> is <code>LocalSystem</code>, "
            + "<code>LocalService</code> or <code>NetworkService</code>. Use custom start account value instead.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidServiceStartAccountPasswordAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value.IsEmpty() || value is not string)
            {
                return ValidationResult.Success;
            }

            // The password belongs to a Service, so the parent context is expected to hold one;
            // the null-forgiving cast gives a null reference below if it does not.
            var service = (validationContext.GetParentContext().ObjectInstance as Service)!;

            // Any custom account may take a password; only the three built-in accounts reject it.
            if (service.StartAccount != ServiceStartAccount.LocalSystem
                && service.StartAccount != ServiceStartAccount.LocalService
                && service.StartAccount != ServiceStartAccount.NetworkService)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                $"Start account password cannot be set when $.startAccount is "
                    + "\"LocalSystem\", \"LocalService\" or \"NetworkService\". Please provide custom start account value.",
                validationContext.MemberName.ToSingletonList());
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.(msi/msix).shortcuts.n.location</code> property.
    /// For back-compatibility reasons, invoke <code>WarningResult</code> when shortcut location is NOT "StartMenuPrograms" or
    /// when shortcut location is user desktop (<code>%USERPROFILE%\Desktop</code> or <code>%USERPROFILE%\\Public\\Desktop</code>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidShortcutLocationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Folder paths are resolved once per process from the machine running validation, so the
        /// comparisons depend on that machine's profile and install.
        /// </summary>
        private static readonly string StarMenuProgramsFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
            "Programs");

        private static readonly string UserDesktopFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.DesktopDirectory);

        private static readonly string PublicDekstopFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.CommonDesktopDirectory);

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value.IsEmpty() || value is not string locationValue)
            {
                return ValidationResult.Success;
            }

            // The composite gathers both warnings, so a location can trigger the Start Menu
            // warning and the desktop warning together.
            var result = new CompositeValidationResult(validationContext.MemberName, true);

            // Prefix match, ignoring case: "C:\ProgramData\Microsoft\Windows\Start
            // Menu\Programs\App.lnk" passes, and any sibling folder sharing the prefix passes too.
            if (!locationValue.StartsWith(StarMenuProgramsFolder, StringComparison.OrdinalIgnoreCase))
            {
                result.AddResult(new WarningResult(
                    $"Shortcuts should be located in \"{StarMenuProgramsFolder}\".",
                    validationContext.MemberName.ToSingletonList()));
            }

            if (locationValue.StartsWith(UserDesktopFolder, StringComparison.OrdinalIgnoreCase)
                || locationValue.StartsWith(PublicDekstopFolder, StringComparison.OrdinalIgnoreCase))
            {
                result.AddResult(new WarningResult(
                    "It is not recommended to create a shortcut on the user's desktop as it is their private space.",
                    validationContext.MemberName.ToSingletonList()));
            }

            // An empty composite turns into Success, so callers never receive a composite that
            // holds no results.
            return result.Results.IsNotEmpty() ? result : ValidationResult.Success;
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.digitalSignature.thumbprint</code> property.
    /// Validates that the property's value is a thumbprint of a valid, active certificate with a private key,
    /// which is imported into the Personal certificate store.
    /// </summary>
    [ValidationMetadata(
        Name = "valid thumbprint",
        Description = "Specific validator for the <code>$.digitalSignature.thumbprint</code> property. "
        + "Validates that the property's value is a thumbprint of a valid, active certificate with a private key, "
        + "which is imported into the Personal certificate store.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidThumbprintAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Unlike most validators here, the type check comes before the emptiness check, so a
            // non-string value is accepted without being inspected.
            if (value is not string thumbprint || thumbprint.IsEmpty())
            {
                return ValidationResult.Success;
            }

            try
            {
                // The certificate is disposed when the method returns, on every path, including
                // the early returns.
                using var certificate = CertificateHelpers.FindCertificateByThumbprint(value.ToString()!);
                if (certificate != null)
                {
                    // Verify() builds a chain, so a certificate can fail here because it is
                    // expired, not yet valid or untrusted; the message covers all three cases.
                    if (!certificate.Verify())
                    {
                        return new ValidationResult(
                            $"Certificate with this thumbprint has expired, is not valid yet or is not trusted - \"{value}\".",
                            validationContext.MemberName.ToSingletonList());
                    }

                    // Signing needs the private key, so a certificate imported without one is
                    // rejected even when its chain is valid.
                    if (certificate.PrivateKey == null)
                    {
                        return new ValidationResult(
                            "Certificate with this thumbprint does not have a private key - "
                            + $"\"{value}\". Only certificates with a private key can be used for signing a package.",
                            validationContext.MemberName.ToSingletonList());
                    }

                    return ValidationResult.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from reading the certificate is reported as a
                // validation error, not thrown to the caller.
                return new ValidationResult(
                    $"Certificate with this thumbprint is unreadable - \"{value}\". {e.Message}",
                    validationContext.MemberName.ToSingletonList());
            }

            // Reached only when the lookup returned null without throwing.
            return new ValidationResult(
                $"Certificate with this thumbprint does not exist in Personal store - \"{value}\".",
                validationContext.MemberName.ToSingletonList());
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.digitalSignature.timestampServer</code> property.
    /// Validates that the property's value is a valid HTTP/HTTPS URL and returns a
    /// successful (HTTP Status 200) response.
    /// </summary>
    [ValidationMetadata(
        Name = "valid timestamp server",
        Description = "Specific validator for the <code>$.digitalSignature.timestampServer</code> property. "
            + "Validates that the property's value is a valid HTTP/HTTPS URL and returns a "
            + "successful (HTTP Status 200) response.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidTimestampServer : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Non-string and empty values pass; the network is contacted only when a URL is given.
            if (value is not string url)
            {
                return ValidationResult.Success;
            }

            if (string.IsNullOrEmpty(url))
            {
                return ValidationResult.Success;
            }

            try
            {
                // A fresh client per call, run synchronously, because IsValid cannot be async;
                // validation blocks until the request completes or fails.
                using var client = new HttpClient();
                var response = client.GetAsync(url).ConfigureAwait(false).GetAwaiter().GetResult();

                // Only 200 counts; redirects HttpClient does not follow and other 2xx codes are
                // reported as unavailable.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return ValidationResult.Success;
                }
            }
            catch
            {
            }

            // Malformed URLs, network failures and non-200 replies all end here with the same
            // message, and no member name is attached.
            return new ValidationResult(
                $"Timestamp server is unavailable - {url}. "
                + "Please verify your internet connection and firewall settings or use a different timestamp server.");
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.msi.protocols.n.shellExtensionFiles</code> property.
    /// This validator issues a warning result when a VBS file is detected in the shellExtensionFiles array,
    /// as Microsoft plans to deprecate VBScript.
    /// </summary>
    public class VbsFileDetectedAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Only non-empty string paths are checked; other values pass.
            if (value is not string filePath || filePath.IsEmpty())
            {
                return ValidationResult.Success;
            }

            if (!filePath.EndsWith(".vbs", StringComparison.OrdinalIgnoreCase))
            {
                return ValidationResult.Success;
            }

            // A warning, not an error, so a .vbs shell extension does not stop the build;
            // GetFullPath resolves relative paths against the current directory.
            return new WarningResult(
                $"VBS file detected. Please note: Microsoft plans to deprecate VBScript - {Path.GetFullPath(filePath)}.",
                validationContext.MemberName);
        }
    }

    /// <summary>
    /// Digital signature is optional for MSI packages but required if <code>$.msi.updater</code> feature is enabled.
    /// Digital signature can be specified globally for the package (<code>$.digitalSignature</code>) or locally for MSI only
    /// (<code>$.msi.digitalSignature</code>).
    /// </summary>
    [ValidationMetadata(
        Name = "digital signature required - updater",
        Description = "Valid digital signature is required to run the updater. "
        + "Therefore, this validator checks if the <code>$.digitalSignature</code> section is provided.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class ValidUpdaterDigitalSignatureAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Runs only when the updater section is present.
            if (value == null || value is not MsiUpdater)
            {
                return ValidationResult.Success;
            }

            Package? mainPackage = null;
            MsiPackage? msiPackage = null;

            // test main package context
            if (validationContext.ObjectInstance is Package)
            {
                // The attribute may sit on the root package or on its MSI section, so both the
                // root and the MSI objects are resolved from whichever one is the instance.
                mainPackage = validationContext.ObjectInstance as Package;
                msiPackage = mainPackage!.Msi;
            }
            else if (validationContext.ObjectInstance is MsiPackage)
            {
                // test MSI package context
                mainPackage = validationContext.GetParentInstance<Package>();
                msiPackage = validationContext.ObjectInstance as MsiPackage;
            }

            // mainPackage is assumed resolved; an instance that is neither Package nor MsiPackage
            // leaves it null and this line throws.
            if (mainPackage!.OutputTypes.IsEmpty() || !mainPackage.OutputTypes.Contains(OutputType.Msi))
            {
                return ValidationResult.Success;
            }

            // A signature at either level is enough; the MSI-level one is not required when a
            // global one exists.
            if (mainPackage?.DigitalSignature == null && msiPackage?.DigitalSignature == null)
            {
                return new ValidationResult(
                    $"Digital signature ($.digitalSignature or $.msi.digitalSignature) is required to enable updater for MSI packages.",
                    validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Install directory is optional for MSI packages but must be set as sub-directory
    /// of the %ProgramFiles% or %ProgramFiles(x86)% directory to enable updater for MSI packages.
    /// Since it's auto-generated, there won't be any collision between multiple applications that use updaters.
    /// Also, non-admin user won't be able to tamper with installation directory values.
    /// </summary>
    [ValidationMetadata(
        Name = "valid install dir - updater",
        Description = "Install directory (<code>$.installDir</code>) must be set as sub-directory "
        + "of the %ProgramFiles% or %ProgramFiles(x86)% directory to enable updater for MSI packages.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class ValidUpdaterInstallDirAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null || value is not MsiUpdater)
            {
                return ValidationResult.Success;
            }

            Package? mainPackage = null;
            MsiPackage? msiPackage = null;

            // test main package context
            if (validationContext.ObjectInstance is Package)
            {
                mainPackage = validationContext.ObjectInstance as Package;
                msiPackage = mainPackage!.Msi;
            }
            else if (validationContext.ObjectInstance is MsiPackage)
            {
                // test MSI package context
                mainPackage = validationContext.GetParentInstance<Package>();
                msiPackage = validationContext.ObjectInstance as MsiPackage;
            }

            // The updater rule only applies when MSI output is generated.
            if (mainPackage!.OutputTypes.IsEmpty() || !mainPackage.OutputTypes.Contains(OutputType.Msi))
            {
                return ValidationResult.Success;
            }

            // test local MSI context first
            var installDir = msiPackage?.InstallDir;

            // then common context
            if (installDir.IsEmpty())
            {
                // The MSI-specific install dir overrides the common one; the common one is used
                // only when the MSI one is empty.
                installDir = mainPackage?.InstallDir;
            }

            if (installDir.IsEmpty())
            {
                // No install dir at all is accepted here.
                return ValidationResult.Success;
            }

            // Program Files paths come from the validating machine. Prefix matching means the
            // folder itself, as well as names like "C:\Program FilesX", also pass.
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if (installDir!.StartsWith(programFiles, StringComparison.OrdinalIgnoreCase)
                || installDir.StartsWith(programFilesX86, StringComparison.OrdinalIgnoreCase))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                $"Install directory ($.installDir) must be set as sub-directory "
                + "of the %ProgramFiles% or %ProgramFiles(x86)% directory to enable updater for MSI packages.",
                validationContext.MemberName.ToSingletonList());
        }
    }

    /// <summary>
    /// MSI package must have defined upgrade code for automatic upgrades to work properly.
    /// Here is a sample to build your new GUID: "[System.Guid]::NewGuid().ToString().ToUpper()" PowerShell command.
    /// </summary>
    [ValidationMetadata(
        Name = "valid upgrade code",
        Description = "Validates that upgrade code is not null or empty and is a valid GUID.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class ValidUpgradeCodeAttribute : MsiRequiredAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The base MsiRequired check runs first on the raw value, so a missing code gets a
            // freshly generated suggestion instead of a parse error.
            if (base.IsValid(value, validationContext) != ValidationResult.Success)
            {
                return new ValidationResult(
                    $"Upgrade code is required for MSI packages to function properly. "
                    + $"Here is a unique upgrade code that can be used for your package - \"{{{Guid.NewGuid().ToString().ToUpper()}}}\".",
                    validationContext.MemberName.ToSingletonList());
            }

            // remove curly braces if provided
            var id = value?.ToString()?.Trim().TrimStart('{').TrimEnd('}');

            // Checked again after trimming, because a value such as "{}" is non-empty only before
            // the braces are removed.
            if (base.IsValid(id, validationContext) != ValidationResult.Success)
            {
                return new ValidationResult(
                    $"Upgrade code is required for MSI packages to function properly. "
                    + $"Here is a unique upgrade code that can be used for your package - \"{{{Guid.NewGuid().ToString().ToUpper()}}}\".",
                    validationContext.MemberName.ToSingletonList());
            }

            // Ordinal, case-sensitive comparison after brace trimming; a lower-case form of the
            // sample code would not be caught here.
            if ("9C2C8235-1FD9-42BA-ADBF-1AE86A8F1642".Equals(id)) // sample upgrade code from the documentation
            {
                return new ValidationResult(
                    $"Upgrade code provided as example in the GALBERIO documentation cannot be used. "
                    + $"Here is a unique upgrade code that can be used for your package - \"{{{Guid.NewGuid().ToString().ToUpper()}}}\".",
                    validationContext.MemberName.ToSingletonList());
            }

            /* Guid.TryParse handles standard string representations of a GUID as shown below:
             *
             * 12345678901234567890123456789012
             * 12345678-1234-1234-1234-123456789012
             * {12345678-1234-1234-1234-123456789012}
             * (12345678-1234-1234-1234-123456789012)
             */
            if (id!.IsNotEmpty() && !Guid.TryParse(id, out Guid guid))
            {
                return new ValidationResult(
                    "Upgrade code is not a valid GUID.",
                    validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// MSI package must have defined valid upgrade version.
    /// Major.Minor.Build.Revision format is valid only for Microsoft Windows Installer (MSI version 2.0 or later) where
    /// the first field is the major version and has a maximum value of 255.
    /// The second field is the minor version and has a maximum value of 255.
    /// The third field is called the build version or the update version and has a maximum value of 65,535.
    /// </summary>
    [ValidationMetadata(
        Name = "valid upgrade version",
        Description = "The version must follow the following format: <code>Major.Minor.Build</code>. "
        + "The first field is the major version and has a maximum value of 255. "
        + "The second field is the minor version and has a maximum value of 255. "
        + "The third field is called the build version or the update version and has a maximum value of 65,535.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class ValidUpgradeVersion : ValidationAttribute
    {
        /// <summary>
        /// Version parsing enforces non-negative int fields but not the 255/255/65535 limits in the
        /// message; "256.0.0" passes.
        /// </summary>
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            try
            {
                _ = new Version(value.ToString()!);
                if (value.ToString()!.Split('.').Length == 4)
                {
                    return new ValidationResult(
                        "Invalid upgrade version: Major.Minor.Build.Revision. The Revision field is disregarded during the upgrade process for MSI packages. " +
                        "Please provide an upgrade version without the Revision, following the format: Major.Minor.Build.",
                        validationContext.MemberName.ToSingletonList());
                }

                return ValidationResult.Success;
            }
            catch
            {
                return new ValidationResult(
                    "Invalid upgrade version. The version must follow the following format: Major.Minor.Build. "
                    + "The first field is the major version and has a maximum value of 255. "
                    + "The second field is the minor version and has a maximum value of 255. "
                    + "The third field is called the build version or the update version and has a maximum value of 65,535.",
                    validationContext.MemberName.ToSingletonList());
            }
        }
    }

    /// <summary>
    /// Validates that the property's value is a valid HTTP/HTTPS URL.
    /// </summary>
    [ValidationMetadata(
        Name = "valid http url",
        Description = "Validates that the property's value is a valid HTTP/HTTPS URL.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidUrlAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            if (value.IsEmpty())
            {
                return ValidationResult.Success;
            }

            if (Uri.TryCreate(value!.ToString(), UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                $"Invalid URL format - \"{value}\"",
                validationContext.MemberName.ToSingletonList());
        }
    }

    /// <summary>
    /// Specific validator for the <code>$.(msi/msix).version</code> property.
    /// Common and MSI version must follow <code>Major.Minor.Build.Revision</code> format
    /// where <code>Major</code> cannot be <code>0</code> and <code>Revision</code> is optional.
    /// MSIX version must follow <code>Major.Minor.Build.Revision</code> format where
    /// <code>Major</code> cannot be <code>0</code>.
    /// </summary>
    [ValidationMetadata(
        Name = "valid version",
        Description = "Specific validator for the <code>$.(msi/msix).version</code> property. "
            + "Common and MSI version must follow <code>Major.Minor.Build.Revision</code> format "
            + "where <code>Major</code> cannot be <code>0</code> and <code>Revision</code> is optional. "
            + "MSIX version must follow <code>Major.Minor.Build.Revision</code> format where "
            + "<code>Major</code> cannot be <code>0</code>.")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidVersionAttribute : ValidationAttribute
    {
        private const string DefaultErrorMessage = "Invalid package version. Version must follow \"Major.Minor.Build.Revision\" "
                + "format where \"Major\" cannot be \"0\" and \"Revision\" is optional.";

        private const string MsixErrorMessage = "Invalid package version. Version must follow \"Major.Minor.Build.Revision\" "
                + "format where \"Major\" cannot be \"0\".";

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            try
            {
                // System.Version rejects fewer than two fields, so "1" goes to the catch block.
                var version = new Version(value!.ToString()!);

                bool isValid;
                string message;

                // MSIX version must have 4 fields (Major.Minor.Build.Revision) and Revision should be greater than -1
                if (validationContext.ObjectInstance is MsixPackage or MsixPackageDependency)
                {
                    isValid = version.Major > 0 && version.Minor >= 0 && version.Build >= 0 && version.Revision >= 0;
                    message = MsixErrorMessage;
                }
                else
                {
                    // Build >= 0 rejects two-part versions such as "1.2", whose Build is -1; Major
                    // 0 is always rejected.
                    isValid = version.Major > 0 && version.Minor >= 0 && version.Build >= 0; // revision is -1 for 3 fields
                    message = DefaultErrorMessage;
                }

                return isValid ? ValidationResult.Success
                    : new ValidationResult(message, validationContext.MemberName.ToSingletonList());
            }
            catch
            {
                string errorMessage;

                // Unlike the check above, MsixPackageDependency is not matched here, so a
                // dependency with an unparseable version gets the default message.
                if (validationContext.ObjectInstance is MsixPackage)
                {
                    errorMessage = MsixErrorMessage;
                }
                else
                {
                    errorMessage = DefaultErrorMessage;
                }

                return new ValidationResult(
                    errorMessage,
                    validationContext.MemberName.ToSingletonList());
            }
        }
    }

    /// <summary>
    /// Warning-type result (won't interfere with package signing and building process).
    /// </summary>
    internal class WarningResult : ValidationResult
    {
        internal WarningResult(string errorMessage, string memberName)
            : base(errorMessage, memberName.ToSingletonList())
        {
        }

        internal WarningResult(string errorMessage, IEnumerable<string> memberNames)
            : base(errorMessage, memberNames)
        {
        }
    }
}
