using System;

namespace SelraTix.Licensing
{
    /// <summary>
    /// The name the apps register and ask for; the work is done by LicenseValidationManager, so either
    /// name finds the same instance.
    /// </summary>
    public class LicenseManager : LicenseValidationManager
    {
        public LicenseManager(string product, Version version, string certPath) : base(product, version, certPath)
        {
        }
    }
}
