/*
 * Declares querying Intune mobile apps with a filter, paging through the results, and uploading a
 * file as a Win32 LOB app with optional progress reporting and cancellation.
 */
using Microsoft.Graph.Beta.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelraTix.Intune
{
    /// <summary>
    ///  An interface for reading to/from Intune applications
    /// </summary>
    public interface IIntuneDeviceAppManager: IDisposable
    {
        Task<MobileAppCollectionResponse?> GetAsync(string withFilter, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the OData next link from a previous response to fetch the following page.
        /// </summary>
        Task<MobileAppCollectionResponse?> GetNextAsync(string oDataNextLink, CancellationToken cancellationToken);

        Task<Win32LobApp> UploadAsync(string path, Win32LobApp app, IntuneProgressCallback? progressCallback = null, CancellationToken uploadCancellationToken = default);
    }
}
