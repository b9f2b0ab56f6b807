/*
 * Initializes an app by doing nothing and completing at once.
 */
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.PMPC
{
    internal class PMPCAppAsIsInitializer : IPMPCAppInitializer
    {
        public Task InitAsync(PMPCApp app)
        {
            return Task.CompletedTask;
        }
    }
}
