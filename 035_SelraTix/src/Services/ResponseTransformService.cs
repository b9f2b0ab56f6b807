/*
 * Runs a response transform on an MSI as a background action behind a progress dialog, with
 * application events suppressed on all threads meanwhile. It then opens the produced transform
 * file through the general open-file delegate. Suppression is lifted in the finally block even if
 * the transform throws, and the open step is skipped when no path comes back.
 */
using SelraTix.Commons.Events;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using System.Threading.Tasks;

namespace SelraTix.Services
{
    public class ResponseTransformService
    {
        public async Task ResponseTransformAsync(string msiPath)
        {
            string? transformPath = null;
            try
            {
                DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                var progressDialog = new WorkerWithProgressDialog();
                progressDialog.ShowProgressImmediately();
                progressDialog.SetMessage("Executing Response Transform...");
                await progressDialog.ExecuteAction(() =>
                {
                    // The lambda assigns the captured local, which is read after the await
                    // completes.
                    transformPath = MsiDatabaseManager.ResponseTransform(msiPath);
                });
            }
            finally
            {
                // Events are unsuppressed before the result is opened, so listeners receive the
                // events published during that open.
                DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
            }
            if (transformPath.IsNotEmpty())
            {
                await DependencyManager.Find<OpenFileServiceDelegate>().Open(new string[] { transformPath! });
            }
        }
    }
}
