/*
 * Distinguishes system-wide from per-user environment variables.
 */
namespace SelraTix.Package
{
    public class MsiEnvVarType : EnumString
    {
        public MsiEnvVarType(string name) : base(name) { }

        public static readonly MsiEnvVarType System = new MsiEnvVarType("System");
        public static readonly MsiEnvVarType User = new MsiEnvVarType("User");
    }
}
