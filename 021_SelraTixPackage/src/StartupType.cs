/*
 * Two string-backed startup conditions, OnLogin and AfterInstall. The public constructor allows
 * other names.
 */
namespace SelraTix.Package
{
    public class StartupType : EnumString
    {
        public StartupType(string name)
            : base(name) { }

        public static readonly StartupType OnLogin = new StartupType("OnLogin");
        public static readonly StartupType AfterInstall = new StartupType("AfterInstall");
    }
}
