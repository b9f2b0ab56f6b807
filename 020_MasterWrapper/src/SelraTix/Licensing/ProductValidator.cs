/*
 * Rejects a license whose Products do not include the product being validated, such as a license
 * listing only some other product, and names the requested product in the message.
 */
using System;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Licensing
{
    public class ProductValidator : ILicenseValidator
    {
        public LicenseStatus Validate(License license, LicenseValidationParams validationParams, out String validationMsg)
        {
            var status = LicenseStatus.VALID;
            validationMsg = String.Empty;
            if (!license.Products.Contains(validationParams.Product))
            {
                validationMsg = $"License is not for {validationParams.Product} product.";
                status = LicenseStatus.INVALID;
            }
            return status;
        }
    }
}
