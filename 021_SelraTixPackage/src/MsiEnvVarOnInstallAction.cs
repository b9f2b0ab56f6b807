/*
 * Lists what an MSI install does with an environment variable: create it, create or update it, or
 * remove it.
 */
namespace SelraTix.Package
{
    public class MsiEnvVarOnInstallAction : EnumString
    {
        /// <summary>
        /// Public, so names outside the three listed here can be constructed.
        /// </summary>
        public MsiEnvVarOnInstallAction(string name) : base(name) { }

        public static readonly MsiEnvVarOnInstallAction Create = new MsiEnvVarOnInstallAction("Create");
        public static readonly MsiEnvVarOnInstallAction CreateOrUpdate = new MsiEnvVarOnInstallAction("CreateOrUpdate");
        public static readonly MsiEnvVarOnInstallAction Remove = new MsiEnvVarOnInstallAction("Remove");
    }
}
