/*
 * Fetches the latest-version metadata over HTTPS and turns it into a LatestVersionInfo by running
 * the LatestVersionDescriptor regular expressions over the response text. Get shares one in-flight
 * task among concurrent callers under a lock. Once that task has finished, whether it succeeded or
 * failed, the next call starts a fresh fetch. Input the checks reject surfaces as a
 * FaultException<UpdaterServiceFault> inside the faulted task, and is raised when the caller
 * awaits it.
 */
using System;
using System.Net.Http;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater.Api
{
    public class LatestVersionInfoResolver
    {
        private readonly UpdaterConfig _config;

        /// <summary>
        /// Guards _getLatestVersionInfoTask so the check-and-replace in Get is atomic. Without it,
        /// two concurrent callers could each start their own request.
        /// </summary>
        private readonly object _getLatestVersionInfoTaskLock;
        private Task<LatestVersionInfo> _getLatestVersionInfoTask;
            
        public LatestVersionInfoResolver(UpdaterConfig config)
        {
            _config = config;
            _getLatestVersionInfoTaskLock = new object();
        }

        /// <summary>
        /// Example: callers A and B call Get while the first fetch is running, and both get the
        /// same task. Caller C calls after that task has completed and starts a new HTTP request.
        /// Results are therefore never kept beyond the running fetch.
        /// </summary>
        public Task<LatestVersionInfo> Get()
        {
            lock (_getLatestVersionInfoTaskLock)
            {
                if (_getLatestVersionInfoTask != null &&
                    _getLatestVersionInfoTask.IsCompleted == false)
                {
                    return _getLatestVersionInfoTask;
                }
                
                // Task.Run moves the whole fetch off the calling thread. Get returns at once and
                // throws nothing from the checks below; they fault the returned task instead.
                _getLatestVersionInfoTask = Task.Run(async () =>
                {
                    if (Uri.TryCreate(_config.LatestVersionDescriptor.Url, UriKind.Absolute, out var versionUri) == false)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Invalid URI format: " + _config.LatestVersionDescriptor.Url + ".");
                    }
                    
                    if (versionUri.Scheme != Uri.UriSchemeHttps)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Invalid URI schema: " + _config.LatestVersionDescriptor.Url + ".");
                    }
                    
                    string versionResponseBody;
                    using (var httpClient = new HttpClient())
                    {
                        // The User-Agent is the App Id and Version joined by a slash; for example,
                        // Id "MyApp" and Version "2.1" send "MyApp/2.1". ParseAdd throws
                        // FormatException for text that is not a valid header value.
                        httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(_config.App.Id + "/" + _config.App.Version);
                        using (var response = await httpClient.GetAsync(versionUri))
                        {
                            // Any non-2xx status becomes LatestVersionInfoCheckFailed, with the
                            // status code in the message. This happens before the body is read.
                            if (response.IsSuccessStatusCode == false)
                            {
                                throw new FaultException<UpdaterServiceFault>(
                                    new UpdaterServiceFault(UpdaterServiceFaultType.LatestVersionInfoCheckFailed),
                                    string.Format("Latest version metadata request failed. Status code: {0}.", response.StatusCode));
                            }
        
                            using (var content = response.Content)
                            {
                                if (content == null)
                                {
                                    throw new FaultException<UpdaterServiceFault>(
                                        new UpdaterServiceFault(UpdaterServiceFaultType.LatestVersionInfoCheckFailed),
                                        "Latest version metadata response returned an empty content.");
                                }
        
                                versionResponseBody = await content.ReadAsStringAsync();
                            }
                        }
                    }
        
                    // A 2xx response with an empty body gets the same fault as a missing content
                    // object.
                    if (string.IsNullOrEmpty(versionResponseBody))
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.LatestVersionInfoCheckFailed),
                            "Latest version metadata response returned an empty content.");
                    }
        
                    // The five-second limit applies to each Match call separately. The three
                    // required patterns together may therefore run up to 15 seconds, and the six
                    // optional ones up to 30.
                    var regexTimeout = TimeSpan.FromSeconds(5);
        
                    string version;
                    string installerUrl;
                    string checkSum;
                    try
                    {
                        // Value is the whole match, not a group. For the body "version=1.2.3", the
                        // pattern (?<=version=)[\d.]+ gives "1.2.3", but version=([\d.]+) gives
                        // "version=1.2.3". A pattern that fails to parse throws ArgumentException,
                        // which this catch does not handle.
                        version = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.VersionMatcher, RegexOptions.None, regexTimeout).Value;
                        installerUrl = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.InstallerUrlMatcher, RegexOptions.None, regexTimeout).Value;
                        checkSum = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.CheckSumMatcher, RegexOptions.None, regexTimeout).Value;
                    }
                    catch (RegexMatchTimeoutException)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Latest version metadata parsing timed out.");
                    }
        
                    // A failed match yields an empty Value and lands here. The required values are
                    // checked in this order, so the message names only the first empty one.
                    if (string.IsNullOrEmpty(version))
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Version matcher returned empty result.");
                    }
        
                    if (string.IsNullOrEmpty(installerUrl))
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Installer url matcher returned empty result.");
                    }
        
                    if (string.IsNullOrEmpty(checkSum))
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Checksum matcher returned empty result.");
                    }
        
                    // The installer address gets the same absolute-https rule as the metadata URL.
                    // For example, a bare "setup.exe" or an http link is rejected.
                    if (Uri.TryCreate(installerUrl, UriKind.Absolute, out var installerUri) == false)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Invalid URI format: " + installerUrl + ".");
                    }
                    
                    if (installerUri.Scheme != Uri.UriSchemeHttps)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Invalid URI schema: " + installerUrl + ".");
                    }
        
                    // These optional fields don't need to match successfully
                    string appName;
                    string publisher;
                    string publisherUrl;
                    string versionUrl;
                    string tncUrl;
                    string description;
                    try
                    {
                        // Unlike the required fields, a pattern that matches nothing here leaves
                        // an empty string instead of failing the request. Only a timeout stops it.
                        appName = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.AppNameMatcher, RegexOptions.None, regexTimeout).Value;
                        publisher = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.PublisherMatcher, RegexOptions.None, regexTimeout).Value;
                        publisherUrl = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.PublisherUrlMatcher, RegexOptions.None, regexTimeout).Value;
                        versionUrl = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.VersionUrlMatcher, RegexOptions.None, regexTimeout).Value;
                        tncUrl = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.TncUrlMatcher, RegexOptions.None, regexTimeout).Value;
                        description = Regex.Match(versionResponseBody, _config.LatestVersionDescriptor.DescriptionMatcher, RegexOptions.None, regexTimeout).Value;
                    }
                    catch (RegexMatchTimeoutException)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.InvalidLatestVersionInfo),
                            "Latest version metadata parsing timed out.");
                    }
        
                    // Only this object completes the task successfully, and every caller sharing
                    // the task receives it.
                    return new LatestVersionInfo
                    {
                        AppName = appName,
                        Publisher = publisher,
                        PublisherUrl = publisherUrl,
                        Version = version,
                        VersionUrl = versionUrl,
                        TncUrl = tncUrl,
                        Description = description,
                        InstallerUrl = installerUrl,
                        CheckSum = checkSum
                    };
                });
            }

            return _getLatestVersionInfoTask;
        }
    }
}
