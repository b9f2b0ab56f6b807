/*
 * Picks exactly one registered open-file service for a set of paths and runs it. It first rejects
 * unknown or repeated extensions. It then keeps the services whose extension set equals the
 * requested set and whose database state fits whether a database is open now, and narrows those by
 * action. Async services are awaited directly, while synchronous ones run in the background behind
 * a progress dialog.
 */
using System.IO;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Services
{
    public class OpenFileServiceDelegate : IOpenFileServiceDelegate
    {
        public async Task Open(IEnumerable<string> filePaths)
        {
            // A plain open request never prefers Apply services.
            await Open(filePaths, false);
        }

        public async Task Open(IEnumerable<string> filePaths, bool preferApplyOverOpen)
        {
            var avaliableSerivices = DependencyManager.FindAll<IOpenFileService>();
            var supportedExtensions = avaliableSerivices.SelectMany(x => x.SupportedExtension()).Distinct().ToList();
            // Runs before matching, so an unsupported or repeated extension raises
            // AppRuntimeException instead of the NotSupportedException further down.
            ValidateAgainstSupportedFiles(filePaths, supportedExtensions);

            var currentExtensions = filePaths.Select(path => Path.GetExtension(path).ToLower()).ToList();
            var dbState = MsiDatabaseManager.IsDatabaseOpened() ? OpenFileDBState.Opened : OpenFileDBState.Closed;

            // A service matches only when its sorted extension list equals the sorted requested
            // extensions. For a.msi plus b.mst both sides become .msi, .mst, while a single .msi
            // matches no two-extension service.
            var queryResult = avaliableSerivices
                .Where(
                    service => service.SupportedExtension().OrderBy(x => x).SequenceEqual(currentExtensions.OrderBy(x => x)) &&
                               (service.SupportedDBState() == OpenFileDBState.Any || dbState == service.SupportedDBState()))
                .ToList();

            IEnumerable<IOpenFileService> supportedServices;
            if (preferApplyOverOpen)
            {
                supportedServices = queryResult.Where(service => service.SupportedAction() == OpenFileAction.Apply).ToList();
                // With a database open and one .mst requested, ApplyMstService matches as the
                // Apply service; Open services are used only when no Apply service fits.
                if (supportedServices.Count() == 0)
                {
                    supportedServices = queryResult.Where(service => service.SupportedAction() == OpenFileAction.Open).ToList();
                }
            }
            else
            {
                supportedServices = queryResult.Where(service => service.SupportedAction() == OpenFileAction.Open).ToList();
            }

            if (supportedServices.Count() > 1)
            {
                throw new NotSupportedException($"There is more than one open file service configured for {string.Join(", ", currentExtensions)} file extensions.");
            }

            if (supportedServices.Count() == 0)
            {
                throw new NotSupportedException($"Open file service is not configured for {string.Join(", ", currentExtensions)} file extensions.");
            }

            // Async services such as ApplyMstService are awaited through OpenAsync, because their
            // synchronous Open throws.
            var asyncService = supportedServices.First() as IOpenAsyncFileService;
            if (asyncService != null)
            {
                await asyncService.OpenAsync(filePaths);
            }
            else
            {
                await ActionWithProgressDialog.Create()
                    .WithMetroDialogSettings(new MetroDialogSettings { AnimateHide = false })
                    .WithoutDelay()
                    .WithInitialMessage("Please wait...")
                    .InvokeBackground(action =>
                    {
                        supportedServices.First().Open(filePaths, action.ProgressCallback);
                        // The callback is marked complete only after Open returns without
                        // throwing.
                        action.ProgressCallback.Complete();
                    });
            }
        }

        private void ValidateAgainstSupportedFiles(IEnumerable<string> filePaths, IEnumerable<string> supportedFileExtensions)
        {
            var filesNotSupported = filePaths
                .Select(path => Path.GetExtension(path).ToLower())
                .Except(supportedFileExtensions)
                .ToList();

            if (filesNotSupported.Count() > 0)
            {
                // For .txt and .doc the message reads ".txt, .doc extensions are not supported."
                var pluralVerb = filesNotSupported.Count() > 1 ? "are" : "is";
                var pluralSuffix = filesNotSupported.Count() > 1 ? "s" : string.Empty;
                throw new AppRuntimeException(string.Join(", ", filesNotSupported) + $" extension{pluralSuffix} {pluralVerb} not supported.");
            }

            // Each extension may appear only once, which keeps the sorted sequence comparison
            // above a true set match; two .msi files are refused.
            var sameExtensionMultipleRequests = filePaths
                 .GroupBy(path => Path.GetExtension(path))
                 .Where(x => x.Count() > 1)
                 .Count();
            if (sameExtensionMultipleRequests > 0)
            {
                throw new AppRuntimeException("Multiple files with same extension were requested to be opened. Operation is not supported.");
            }
        }
    }
}
