/*
 * Checks that an AzureArtifactSigningSignature is usable. It builds a certificate from the
 * enclosing package's DigitalSignature through DigitalSignatureHelpers.ToX509Certificate2 and
 * disposes it at once. Only settings that are complete and parse as a URI get this check. Any
 * exception becomes an error on the validated member, with the message kept on one line.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using SelraTix.Package.Helpers;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Description = "When <code>$.digitalSignature.signWith == 'AzureArtifactSigning'</code>, validates that it's possible to establish successful connection to Azure Artifact Signing server.",
        Name = "valid-azure-artifact-signing")]
    public class ValidAzureArtifactSigningSignatureAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var azureSig = value as AzureArtifactSigningSignature;
            if (azureSig == null)
            {
                return ValidationResult.Success;
            }

            // If the endpoint, account name or profile is missing, the value passes here, so the
            // connection attempt runs only when all three are set.
            if (azureSig.Endpoint.IsEmpty() ||
                azureSig.CodeSigningAccountName.IsEmpty() ||
                azureSig.CertificateProfileName.IsEmpty())
            {
                return ValidationResult.Success;
            }

            // RelativeOrAbsolute accepts most strings, so this skips only endpoints that cannot be
            // parsed as any URI.
            if (!Uri.TryCreate(azureSig.Endpoint, UriKind.RelativeOrAbsolute, out _))
            {
                return ValidationResult.Success;
            }

            // Uses the nearest BasePackage ancestor, or the object holding this member when that
            // object is itself a package.
            var package = validationContext.GetParentInstance<BasePackage>() ?? validationContext.ObjectInstance as BasePackage;
            try
            {
                // The empty using block creates the certificate and disposes it. Only whether
                // creation throws matters.
                using (DigitalSignatureHelpers.ToX509Certificate2(package.DigitalSignature))
                {
                }
            }
            catch (Exception ex)
            {
                // For an AggregateException, its InnerException message is used in place of the
                // aggregate's own wrapper message.
                var msg = ex is AggregateException aggEx && aggEx.InnerException is not null ?
                    aggEx.InnerException.Message : ex.Message;

                if (msg.IsEmpty())
                {
                    msg = "Failed to connect to Azure Artifact Signing server.";
                }

                // Line breaks become spaces so a multi-line exception message stays on one line.
                return new ValidationResult(msg.Replace(Environment.NewLine, " "), validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }
}
