/*
 * Lists how a value is written into an existing variable: replacing it, or adding at its start or
 * at its end.
 */
namespace SelraTix.Package
{
    public class MsiEnvVarValueAction : EnumString
    {
        /// <summary>
        /// Public, so other names can be constructed too.
        /// </summary>
        public MsiEnvVarValueAction(string name) : base(name) { }

        public static readonly MsiEnvVarValueAction Replace = new MsiEnvVarValueAction("Replace");
        public static readonly MsiEnvVarValueAction AppendStart = new MsiEnvVarValueAction("AppendStart");
        public static readonly MsiEnvVarValueAction AppendEnd = new MsiEnvVarValueAction("AppendEnd");
    }
}
