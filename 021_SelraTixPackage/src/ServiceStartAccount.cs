/*
 * The three built-in service accounts as string-backed values. The public constructor lets other
 * account names be represented too.
 */
namespace SelraTix.Package
{
    public class ServiceStartAccount : EnumString
    {
        public ServiceStartAccount(string name)
            : base(name) { }

        public static readonly ServiceStartAccount LocalSystem = new ServiceStartAccount("LocalSystem");
        public static readonly ServiceStartAccount LocalService = new ServiceStartAccount("LocalService");
        public static readonly ServiceStartAccount NetworkService = new ServiceStartAccount("NetworkService");
    }
}
