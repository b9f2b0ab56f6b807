using System;
using System.IO;
using BriroVex;
using SelraTix.Commons;
using SelraTix.Licensing;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// activateLicense -key &lt;license key&gt; -email &lt;email&gt;: validates the key with the licence manager and, when
    /// it is valid, stores it in the user's licence file. A key that does not validate is refused.
    /// </summary>
    public class ActivateLicenseCommand : CLCommand
    {
        private static readonly CommandLineArg KeyParam = new CommandLineArg("-key");
        private static readonly CommandLineArg EmailParam = new CommandLineArg("-email");

        public override string CommandName => "activateLicense";

        public override void Execute(string[] args)
        {
            var key = GetParamValue(args, KeyParam);
            var email = GetParamValue(args, EmailParam);
            var licensePath = DependencyManager.Find<MrpFilesAndDirectories>().LicenseFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(licensePath));

            var licenseManager = DependencyManager.Find<LicenseManager>();
            licenseManager.ValidateAndCreateLicense(key, email, licensePath);
            var result = licenseManager.LastValidationAttempt;
            if (result?.Status != LicenseStatus.VALID)
            {
                throw new ExceptionWithReadKey($"License was not activated: {result?.ValidationMsg}");
            }

            Console.WriteLine($"License activated: {licenseManager.GetLicenseEdition()} ({licenseManager.GetLicenseType()})");
        }
    }
}
