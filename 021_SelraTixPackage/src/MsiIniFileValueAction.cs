/*
 * Lists how an INI entry is written: create or update, create only, or create or append.
 */
namespace SelraTix.Package
{
    public class MsiIniFileValueAction : EnumString
    {
        /// <summary>
        /// Public, so other names can be constructed as well.
        /// </summary>
        public MsiIniFileValueAction(string name) : base(name) { }

        public static readonly MsiIniFileValueAction CreateOrUpdate = new MsiIniFileValueAction("CreateOrUpdate");
        public static readonly MsiIniFileValueAction Create = new MsiIniFileValueAction("Create");
        public static readonly MsiIniFileValueAction CreateOrAppend = new MsiIniFileValueAction("CreateOrAppend");
    }
}
