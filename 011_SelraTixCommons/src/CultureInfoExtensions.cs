/*
 * Sets the invariant culture for formatting and UI resources on the calling thread and as the
 * default for threads created afterward.
 */
using System.Globalization;
using System.Threading;

namespace SelraTix.Commons;

public static class CultureInfoExtensions
{
    public static void ConfigureAsInvariant()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
    }
}
