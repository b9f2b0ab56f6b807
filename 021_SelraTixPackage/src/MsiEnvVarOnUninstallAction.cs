/*
 * Lists whether an MSI uninstall removes or keeps an environment variable.
 */
namespace SelraTix.Package
{
    public class MsiEnvVarOnUninstallAction : EnumString
    {
        /// <summary>
        /// Public, so other names can be constructed as well.
        /// </summary>
        public MsiEnvVarOnUninstallAction(string name) : base(name) { }

        public static readonly MsiEnvVarOnUninstallAction Remove = new MsiEnvVarOnUninstallAction("Remove");
        public static readonly MsiEnvVarOnUninstallAction Keep = new MsiEnvVarOnUninstallAction("Keep");
    }
}
