using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.GalbeRio.Licensing;

namespace SelraTix.GalbeRio.Exe
{
    /// <summary>
    /// galberio activate [license-key] [--all-users]: stores the key when it validates, for the
    /// current user or, with --all-users, next to the executable.
    /// </summary>
    internal class ActivateCommand : CLCommand
    {
        public static readonly CommandLineArg AllUsersOption = new CommandLineArg("--all-users");

        private readonly LicenseManager _licenseManager;

        public ActivateCommand(LicenseManager licenseManager)
        {
            _licenseManager = licenseManager;
        }

        public override string[] Commands => ["activate"];

        public override void Execute(string[] args)
        {
            if (args.Length < 2 || args[1].StartsWith("-"))
                throw new UnsupportedCLArgException("license-key argument is missing.");

            // A key that does not validate is not stored; its validation message is the error.
            var validationResult = _licenseManager.Activate(args[1], ContainsParam(args, AllUsersOption));
            if (validationResult.Status != LicenseStatus.VALID)
                throw new CommandExecutionException(validationResult.ValidationMsg);

            GalbeRioConsole.WriteLine(validationResult.ValidationMsg);
        }
    }
}
