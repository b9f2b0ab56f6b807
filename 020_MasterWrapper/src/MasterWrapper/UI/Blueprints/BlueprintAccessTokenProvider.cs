/*
 * Supplies Kiota requests with the license key from the license manager's latest successful
 * validation as the authorization token, whatever the URI or extra context passed in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelraTix.Licensing;
using Microsoft.Kiota.Abstractions.Authentication;

namespace MasterWrapper.UI.Blueprints
{
    internal sealed class BlueprintAccessTokenProvider : IAccessTokenProvider
    {
        private readonly LicenseManager _licenseManager;

        public BlueprintAccessTokenProvider(LicenseManager licenseManager)
        {
            _licenseManager = licenseManager;
        }

        public AllowedHostsValidator AllowedHostsValidator { get; }

        public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
        {
            // The key is read on every call, so a later successful validation changes the token;
            // before any success the token is an empty string.
            return Task.FromResult(_licenseManager.LastSuccessfulValidationAttempt?.LicenseKey ?? string.Empty);
        }
    }
}
