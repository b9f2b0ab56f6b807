/*
 * String-backed startup modes for a service: Auto, Manual and Disabled. The public constructor
 * allows other names to be created.
 */
namespace SelraTix.Package
{
    public class ServiceStartupType : EnumString
    {
        public ServiceStartupType(string name)
            : base(name) { }

        public static readonly ServiceStartupType Auto = new ServiceStartupType("Auto");
        public static readonly ServiceStartupType Manual = new ServiceStartupType("Manual");
        public static readonly ServiceStartupType Disabled = new ServiceStartupType("Disabled");
    }
}
