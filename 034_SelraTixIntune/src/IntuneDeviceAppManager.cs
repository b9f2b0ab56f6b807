/*
 * Manages Win32 line-of-business apps in Intune through the Microsoft Graph beta client. Listing
 * runs a filtered, paged query and then fetches each returned app's large icon with a separate
 * call. Uploading an .intunewin package is a fixed sequence: create the app, link categories,
 * create a content version and file entry, wait for a storage URI, push the encrypted contents to
 * Azure Blob Storage while a background task renews the SAS, commit the file with its encryption
 * data, commit the version and post assignments. Progress goes to an optional callback in three
 * stages, each with its own total.
 */
using SelraTix.Commons;

using SelraTix.Intune.Config;

using Azure;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.DeviceAppManagement.MobileApps;
using Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item;
using Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.Assign;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions.Authentication;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace SelraTix.Intune;


/// <inheritdoc />
public class IntuneDeviceAppManager : IIntuneDeviceAppManager, IDisposable
{
    /// <summary>
    /// Stages handed to the progress callback, in the order UploadAsync advances through them with
    /// NextStage; the numbers sum to 100.
    /// </summary>
    private static readonly IReadOnlyList<IntuneProgressStage> UploadStages = new List<IntuneProgressStage>
    {
        new("CreatingMobileApp", 17),
        new("Uploading", 82),
        new("Committing", 1)
    }.AsReadOnly();

    private readonly IntuneSettings _intuneSettings;
    /// <summary>
    /// Kept so that raw HTTP calls made outside the Graph client, the category reference posts, can
    /// get their own bearer token.
    /// </summary>
    private readonly IAccessTokenProvider _accessTokenProvider;
    /// <summary>
    /// Created and owned by this instance, and disposed in Dispose.
    /// </summary>
    private readonly GraphServiceClient _graphServiceClient;

    /// <summary>
    /// Guards Dispose so the Graph client is disposed at most once.
    /// </summary>
    private bool _disposedValue;

    public IntuneDeviceAppManager(IntuneSettings intuneSettings, IAccessTokenProvider accessTokenProvider)
    {
        _intuneSettings = intuneSettings;
        _accessTokenProvider = accessTokenProvider;

        // The Graph client authenticates its requests with tokens from the same provider that the
        // raw category calls use.
        _graphServiceClient = new GraphServiceClient(new BaseBearerTokenAuthenticationProvider(accessTokenProvider));
    }

    /// <param name="withFilter">Search String</param>
    public async Task<MobileAppCollectionResponse> GetAsync(string withFilter, CancellationToken cancellationToken)
    {
        // Only Win32 LOB apps are listed, newest first, 50 per page; further pages come from
        // GetNextAsync using the response's next link.
        MobileAppCollectionResponse response = await _graphServiceClient.DeviceAppManagement.MobileApps.GetAsync(config =>
        {
            config.QueryParameters.Filter = "isof('microsoft.graph.win32LobApp')";
            config.QueryParameters.Top = 50;
            //expand is not supported on the query paramter so we need to do it in code
            config.QueryParameters.Select = ["id", "displayName", "microsoft.graph.win32LobApp/displayVersion", "publisher", "isAssigned", "createdDateTime"];
            config.QueryParameters.Orderby = ["createdDateTime desc"];

            // Search is added only for a non-empty filter, and the term is wrapped in double
            // quotes, e.g. Foo Bar is sent as "Foo Bar".
            if (withFilter.IsNotEmpty())
            {
                config.QueryParameters.Search = "\"" + withFilter + "\"";
            }
        }, cancellationToken).ConfigureAwait(false);

        // Each listed app gets one more request for its icon, so a full page of 50 costs 51 calls.
        return await ExpandLargeIcon(response, cancellationToken);
    }

    public async Task<MobileAppCollectionResponse> GetNextAsync(string oDataNextLink, CancellationToken cancellationToken)
    {
        // The request is built straight from the absolute next link returned by an earlier call,
        // which already holds the query, so no parameters are set here.
        MobileAppCollectionResponse response = await new MobileAppsRequestBuilder(oDataNextLink, _graphServiceClient.RequestAdapter).GetAsync(null, cancellationToken).ConfigureAwait(false);
        return await ExpandLargeIcon(response, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Each step needs IDs returned by the one before it: the app Id, then the content version Id,
    /// then the file Id. The returned app is the object the service sent back from creation, not
    /// the one passed in. The package's Cleanup runs in the finally block whatever the outcome.
    /// </summary>
    public async Task<Win32LobApp> UploadAsync(string path, Win32LobApp app, IntuneProgressCallback? progressCallback = null, CancellationToken ct = default(CancellationToken))
    {
        // Step 0: set up progress stages
        progressCallback?.SetStages(UploadStages);
        progressCallback?.NextStage();
        // The first stage counts seven steps: app creation, the category step, the content
        // version, the file entry and three timed pauses.
        progressCallback?.AddTotal(7);

        // Step1: Collect categories from mobile app
        var categories = app.Categories?.ToList() ?? Enumerable.Empty<MobileAppCategory>().ToList();
        // Categories and assignments are copied before the POST because app is replaced by the
        // service response, which is then tested for them.
        var assignments = app.Assignments?.ToList() ?? Enumerable.Empty<MobileAppAssignment>().ToList();
        // One more step is counted under the same test that guards the category linking in step 4.
        if (app.Categories.IsEmpty() && categories.IsNotEmpty())
        {
            progressCallback?.AddTotal(1);
        }

        // Step 2: Open and parse .intunewin file
        var intunewinFile = IntunewinFile.Open(path);
        try
        {
            // Step 3: Create new Win32LobApp with same property values
            progressCallback?.AddProcessed();
            CheckCancellation(ct);
            // File name and setup path are taken from the package so the service record matches
            // the uploaded contents.
            app.FileName = intunewinFile.FileName;
            app.SetupFilePath = intunewinFile.DetectionFile.SetupFile;
            // The response replaces app, so every later call uses the Id assigned by the service.
            app = (Win32LobApp)await _graphServiceClient.DeviceAppManagement.MobileApps.PostAsync(app);

            // Step 4: POST categories for new app
            progressCallback?.AddProcessed();
            // Categories are linked one at a time through $ref, and only when the created app came
            // back without them while the request had some.
            if (app.Categories.IsEmpty() && categories.IsNotEmpty())
            {
                using HttpClient httpClient = new();

                // Each reference body points at a category's full Graph URL, the categories
                // collection URL plus "/" plus the category Id, carried in an @odata.id field.
                string categoriesUrl = $"{_graphServiceClient.DeviceAppManagement.MobileAppCategories.ToGetRequestInformation().URI}";
                string uploadUrl = $"{_graphServiceClient.DeviceAppManagement.MobileApps[app.Id].Categories.ToGetRequestInformation().URI}/$ref";

                foreach (MobileAppCategory category in categories)
                {
                    CheckCancellation(ct);

                    StringContent postData = new(JsonSerializer.Serialize(new MobileAppCategoryRef
                    {
                        Id = $"{categoriesUrl}/{category.Id}"
                    }), Encoding.UTF8, "application/json");

                    HttpRequestMessage request = new(HttpMethod.Post, uploadUrl);
                    request.Content = postData;
                    // The request goes through a plain HttpClient, so a bearer token for the
                    // target URL is fetched by hand.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _accessTokenProvider.GetAuthorizationTokenAsync(new Uri(uploadUrl)));

                    HttpResponseMessage response = await httpClient.SendAsync(request);

                    // A non-success status throws, which ends the upload through the outer
                    // finally.
                    response.EnsureSuccessStatusCode();
                }
                progressCallback?.AddProcessed();
            }

            // Step 5: Create new mobile app content version
            CheckCancellation(ct);
            // A new empty content version holds the file; its Id is needed by every later file
            // call.
            MobileAppContent mobileAppContent = await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions.PostAsync(new MobileAppContent());
            progressCallback?.AddProcessed();

            // Step 6: Get contents file
            CheckCancellation(ct);
            using IntunewinFile.Entry contentsFileEntry = intunewinFile.GetFile(intunewinFile.ContentsFilePath);

            // Step 7:
            MobileAppContentFile mobileAppContentFile = null!;
            // Size is the unencrypted size from the package's detection data, while SizeEncrypted
            // is the length of the encrypted contents entry that is actually uploaded.
            mobileAppContentFile = new MobileAppContentFile
            {
                Name = intunewinFile.FileName,
                Size = intunewinFile.DetectionFile.UnencryptedContentSize,
                SizeEncrypted = contentsFileEntry.Length,
                Manifest = null,
                IsDependency = false
            };
            mobileAppContentFile = await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files.PostAsync(mobileAppContentFile);
            // Polls until the service reports a storage URI, and the failure and timeout states
            // throw. The first check uses the POST response itself, so a URI that is ready at once
            // costs no delay.
            while (mobileAppContentFile.UploadState != MobileAppContentFileUploadState.AzureStorageUriRequestSuccess)
            {
                CheckCancellation(ct);
                await Task.Delay(1000);
                if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.AzureStorageUriRequestFailed)
                {
                    throw new IntunewinProcessingException("Azure storage uri request failed.");
                }

                if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.AzureStorageUriRequestTimedOut)
                {
                    throw new IntunewinProcessingException("Azure storage uri request timed out.");
                }

                mobileAppContentFile = await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files[mobileAppContentFile.Id].GetAsync();
            }

            progressCallback?.AddProcessed();
            CheckCancellation(ct);

            // Three pauses of 1666 ms, about five seconds in all, each counted as one step of the
            // first stage.
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(1666);
                progressCallback?.AddProcessed();
                CheckCancellation(ct);
            }

            // Step 8: Upload .intunewin file to azure storage uri
            progressCallback?.NextStage();
            // The upload stage is measured in bytes, to match the blob client's progress reports
            // through the handler.
            progressCallback?.AddTotal(contentsFileEntry.Length);

            StorageTransferOptions storageTransferOptions = new()
            {
                MaximumConcurrency = _intuneSettings.Upload.MaximumConcurrency,
                InitialTransferSize = _intuneSettings.Upload.InitialTransferSize,
                MaximumTransferSize = _intuneSettings.Upload.MaximumTransferSize
            };

            // The initial transfer size is capped at the content length, e.g. a 4 MB package with
            // 256 MB configured uses 4 MB.
            if (storageTransferOptions.InitialTransferSize > contentsFileEntry.Length)
            {
                storageTransferOptions.InitialTransferSize = contentsFileEntry.Length;
            }

            // increase retry count to up to "affectively" infinite to drastically decrease probability for failed uploads
            BlobClientOptions blobClientOptions = new()
            {
                Retry =
            {
                MaxRetries = int.MaxValue
            }
            };

            // The callback also serves as the blob progress handler, so transferred bytes count
            // toward the Uploading stage total set above.
            BlobUploadOptions blobUploadOptions = new()
            {
                TransferOptions = storageTransferOptions,
                ProgressHandler = progressCallback
            };

            // The storage URI carries its own SAS, so no other credential is given to the blob
            // client.
            BlobClient blobClient = new(new Uri(mobileAppContentFile.AzureStorageUri), blobClientOptions);

            // A separate token source stops the renewal task when the upload ends, independent of
            // the caller's token.
            CancellationTokenSource sasTokenCTS = new();
            CancellationToken sasTokenCt = sasTokenCTS.Token;
            Task sasTokenRefreshTask = StartSASRefreshTask(_graphServiceClient, app, mobileAppContent, mobileAppContentFile, sasTokenCt, progressCallback);

            try
            {
                try
                {
                    using Stream contentStream = contentsFileEntry.Stream;
                    await blobClient.UploadAsync(contentStream, blobUploadOptions, ct);
                }
                catch
                {
                    // A failure that happened while the caller's token was cancelled becomes
                    // TaskCanceledException; any other error is rethrown unchanged.
                    CheckCancellation(ct);
                    throw;
                }
            }
            finally
            {
                // The renewal task is always stopped and awaited before leaving, so it has
                // finished before the commit or before the error propagates.
                sasTokenCTS.Cancel();
                await sasTokenRefreshTask;
            }

            CheckCancellation(ct);

            // Step 9: Commit File
            progressCallback?.NextStage();
            progressCallback?.AddTotal(2);

            // Key, MAC key, IV, MAC and digest are stored as base64 in the package's detection
            // data and are decoded here; a malformed value throws FormatException before the
            // commit is posted.
            Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item.Files.Item.Commit.CommitPostRequestBody commitPostRequestBody = new()
            {
                FileEncryptionInfo = new FileEncryptionInfo
                {
                    EncryptionKey = Convert.FromBase64String(intunewinFile.DetectionFile.EncryptionInfo.EncryptionKey),
                    MacKey = Convert.FromBase64String(intunewinFile.DetectionFile.EncryptionInfo.MacKey),
                    InitializationVector = Convert.FromBase64String(intunewinFile.DetectionFile.EncryptionInfo.InitializationVector),
                    Mac = Convert.FromBase64String(intunewinFile.DetectionFile.EncryptionInfo.Mac),
                    ProfileIdentifier = intunewinFile.DetectionFile.EncryptionInfo.ProfileIdentifier,
                    FileDigest = Convert.FromBase64String(intunewinFile.DetectionFile.EncryptionInfo.FileDigest),
                    FileDigestAlgorithm = intunewinFile.DetectionFile.EncryptionInfo.FileDigestAlgorithm,
                }
            };

            await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files[mobileAppContentFile.Id].Commit.PostAsync(commitPostRequestBody);

            CheckCancellation(ct);

            // Unlike the earlier poll, this loop fetches the state before checking it and waits
            // one second after every check, including the check that finds success.
            do
            {
                mobileAppContentFile = await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files[mobileAppContentFile.Id].GetAsync();

                if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.CommitFileFailed)
                {
                    throw new IntunewinProcessingException("File upload commit failed.");
                }

                if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.CommitFileTimedOut)
                {
                    throw new IntunewinProcessingException("File upload commit timed out.");
                }

                CheckCancellation(ct);
                await Task.Delay(1000);
            } while (mobileAppContentFile.UploadState != MobileAppContentFileUploadState.CommitFileSuccess);

            progressCallback?.AddProcessed();
            CheckCancellation(ct);

            // Step 10: Commit Mobile App Content
            Win32LobApp updateApp = new()
            {
                CommittedContentVersion = mobileAppContent.Id
            };
            // The patch carries only the committed version Id, so the app's other properties are
            // left as they are.
            await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].PatchAsync(updateApp);

            // Step 11: Set mobile app assignments
            if (app.Assignments.IsEmpty() && assignments.IsNotEmpty())
            {
                AssignPostRequestBody assignPostRequestBody = new()
                {
                    MobileAppAssignments = assignments
                };
                await _graphServiceClient.DeviceAppManagement.MobileApps[app.Id].Assign.PostAsync(assignPostRequestBody);
            }

            progressCallback?.AddProcessed();
            progressCallback?.CompleteStages();
        }
        finally
        {
            intunewinFile.Cleanup();
        }

        return app;
    }

    /// <summary>
    /// Disposes the Graph client on the first call only; any later call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _graphServiceClient.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Icons for every app on the page are fetched at the same time; a cancellation or a failed
    /// icon request fails the whole call. Apps are updated in place and the same response is
    /// returned, and a null or empty response passes through unchanged.
    /// </summary>
    private async Task<MobileAppCollectionResponse> ExpandLargeIcon(MobileAppCollectionResponse? response, CancellationToken ct)
    {
        // load large logo
        if (response?.Value?.Count > 0)
        {
            await Task
                .WhenAll(response.Value.Select(async app =>
                {
                    CheckCancellation(ct);
                    app.LargeIcon = await GetLargeLogo(app.Id, ct).ConfigureAwait(false);
                })).ConfigureAwait(false);
        }

        return response;
    }

    private async Task<MimeContent> GetLargeLogo(string mobileAppId, CancellationToken cancellationToken)
    {
        // Only largeIcon is selected, since the list query's selection leaves it out.
        MobileApp mobileApp = await _graphServiceClient.DeviceAppManagement.MobileApps[mobileAppId].GetAsync(config => { config.QueryParameters.Select = ["largeIcon"]; }, cancellationToken).ConfigureAwait(false);
        return mobileApp.LargeIcon;
    }

    /// <summary>
    /// Starts a background task that refreshes the SAS token before it expires.
    /// </summary>
    /// <param name="graphServiceClient">Graph service client.</param>
    /// <param name="app">The application the file belongs to.</param>
    /// <param name="mobileAppContent">The application content version being uploaded.</param>
    /// <param name="mobileAppContentFile">Mobile app content file with the current SAS uri.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <param name="progressCallback">Optional progress callback that reports background refresh failures.</param>
    private Task StartSASRefreshTask(GraphServiceClient graphServiceClient, MobileApp app, MobileAppContent mobileAppContent, MobileAppContentFile mobileAppContentFile, CancellationToken ct, ProgressCallback? progressCallback)
    {
        // The renewal interval is the time left until five minutes before the current SAS expires,
        // e.g. an expiry 60 minutes away gives about 55 minutes. It is computed once, so each
        // later renewal waits the same span.
        TimeSpan sasTokenExpirationSpan = mobileAppContentFile.AzureStorageUriExpirationDateTime!.Value.AddMinutes(-5) - DateTime.UtcNow;

        return Task.Run(async () =>
        {
            DateTime lastRefreshTime = DateTime.Now;
            while (!ct.IsCancellationRequested)
            {
                if ((DateTime.Now - lastRefreshTime).TotalMilliseconds > sasTokenExpirationSpan.TotalMilliseconds)
                {
                    try
                    {
                        // Asks the service to renew the upload URI, then polls the file until
                        // renewal succeeds; the failure and timeout states throw into the catch
                        // below.
                        await graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files[mobileAppContentFile.Id].RenewUpload.PostAsync();
                        do
                        {
                            mobileAppContentFile = await graphServiceClient.DeviceAppManagement.MobileApps[app.Id].GraphWin32LobApp.ContentVersions[mobileAppContent.Id].Files[mobileAppContentFile.Id].GetAsync();
                            if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.AzureStorageUriRenewalFailed)
                            {
                                throw new IntunewinProcessingException("Azure storage uri renewal request failed.");
                            }

                            if (mobileAppContentFile.UploadState == MobileAppContentFileUploadState.AzureStorageUriRenewalTimedOut)
                            {
                                throw new IntunewinProcessingException("Azure storage uri renewal request timed out.");
                            }

                            //check again in 1000ms
                            await Task.Delay(1000);
                        } while (mobileAppContentFile.UploadState != MobileAppContentFileUploadState.AzureStorageUriRenewalSuccess);

                        progressCallback?.SetMessage("Successfully renewed SAS token.");
                        // Only a successful renewal resets the timer, so after a failure the next
                        // check, about ten seconds later, tries again.
                        lastRefreshTime = DateTime.Now;
                    }
                    catch (Exception inner)
                    {
                        // Renewal errors are reported through the callback and swallowed, so the
                        // blob upload keeps running.
                        progressCallback?.SetError($"Failed to renew SAS token: {inner.Message}.");
                        //ignore
                    }
                }

                //check every 10 seconds
                ct.WaitHandle.WaitOne(10000);
            }
        });
    }

    /// <summary>
    /// Check if cancellation is requested and throw if so.
    /// </summary>
    private void CheckCancellation(CancellationToken ct)
    {
        // TaskCanceledException derives from OperationCanceledException, so callers that catch the
        // base type still see these cancellations.
        if (ct.IsCancellationRequested)
        {
            throw new TaskCanceledException();
        }
    }

    private class MobileAppCategoryRef
    {
        [JsonPropertyName("@odata.id")]
        public string? Id { get; set; }
    }
}
