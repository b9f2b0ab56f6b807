// Stands in for the broker service of the Patch My PC app-catalog SDK (pmpc.appcatbroker.sdk), which no registry
// serves. The catalog is a server that cannot be had here: every call that would reach it returns a failed Result
// whose Error says so; no company, product or upload result is ever made up.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Identity.Client;
using pmpc.appcatbroker.client;
using pmpc.appcatbroker.sdk.Models;
using pmpc.appcatbroker.sdk.Providers;
using pmpc.appcatbroker.sdk.Services;

namespace pmpc.appcatbroker.sdk.Services
{
    public interface IAppCatBroker
    {
        Task<Result<List<CompanyInfo>>> GetAvailableCompaniesAsync(CancellationToken cancellationToken = default);
        CompanyInfo? GetSelectedCompany();
        Task<Result> SetSelectedCompanyAsync(CompanyInfo company);
        Task<Result<ProductFilterResponse>> SearchApplicationsAsync(ProductFilterRequest request, CancellationToken cancellationToken = default);
        Task<Result<ProductDetailsDto>> GetApplicationDetailsAsync(Guid productId, CancellationToken cancellationToken = default);
        Task<Result<ApplicationData>> CreateApplicationAsync(ApplicationMetadata metadata, ChunkUploadOptions options, IProgress<UploadProgress>? progress = null, CancellationToken cancellationToken = default);
        Task<Result<ApplicationData>> UpdateApplicationAsync(ApplicationUpdateMetadata metadata, ChunkUploadOptions options, IProgress<UploadProgress>? progress = null, CancellationToken cancellationToken = default);
        Task ClearAuthenticationAsync();
    }

    internal class AppCatBroker : IAppCatBroker
    {
        private static readonly Error Unavailable = new()
        {
            Code = "SERVICE_UNAVAILABLE",
            Message = "The Patch My PC app catalog is not available here.",
        };

        private CompanyInfo? _selectedCompany;

        public Task<Result<List<CompanyInfo>>> GetAvailableCompaniesAsync(CancellationToken cancellationToken = default)
            => Task.FromResult(Result<List<CompanyInfo>>.Failure(Unavailable));

        public CompanyInfo? GetSelectedCompany() => _selectedCompany;

        public Task<Result> SetSelectedCompanyAsync(CompanyInfo company)
        {
            _selectedCompany = company;
            return Task.FromResult(Result.Success());
        }

        public Task<Result<ProductFilterResponse>> SearchApplicationsAsync(ProductFilterRequest request, CancellationToken cancellationToken = default)
            => Task.FromResult(Result<ProductFilterResponse>.Failure(Unavailable));

        public Task<Result<ProductDetailsDto>> GetApplicationDetailsAsync(Guid productId, CancellationToken cancellationToken = default)
            => Task.FromResult(Result<ProductDetailsDto>.Failure(Unavailable));

        public Task<Result<ApplicationData>> CreateApplicationAsync(ApplicationMetadata metadata, ChunkUploadOptions options, IProgress<UploadProgress>? progress = null, CancellationToken cancellationToken = default)
            => Task.FromResult(Result<ApplicationData>.Failure(Unavailable));

        public Task<Result<ApplicationData>> UpdateApplicationAsync(ApplicationUpdateMetadata metadata, ChunkUploadOptions options, IProgress<UploadProgress>? progress = null, CancellationToken cancellationToken = default)
            => Task.FromResult(Result<ApplicationData>.Failure(Unavailable));

        /// <summary>
        /// Nothing to clear: this broker never signs in to the catalog.
        /// </summary>
        public Task ClearAuthenticationAsync() => Task.CompletedTask;
    }
}

namespace pmpc.appcatbroker.sdk.Providers
{
    /// <summary>
    /// Holds the MSAL client and the catalog API scopes, read from the configuration (pmpc.json) as
    /// AppCatBroker:ClientId and AppCatBroker:Scopes; 032 reaches both fields by reflection.
    /// </summary>
    internal class AadTokenProvider
    {
        private IPublicClientApplication _publicClientApp;
        private string[] _scopes;

        public AadTokenProvider(IConfiguration configuration)
        {
            var clientId = configuration["AppCatBroker:ClientId"];
            if (string.IsNullOrEmpty(clientId))
            {
                throw new InvalidOperationException("The configuration (pmpc.json) names no AppCatBroker:ClientId for the Patch My PC app catalog.");
            }

            _publicClientApp = PublicClientApplicationBuilder.Create(clientId).Build();
            var scopes = new List<string>();
            foreach (var scope in configuration.GetSection("AppCatBroker:Scopes").GetChildren())
            {
                scopes.Add(scope.Value!);
            }

            _scopes = scopes.ToArray();
        }
    }
}

namespace pmpc.appcatbroker.sdk.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddAppCatBrokerSdk(this IServiceCollection services)
        {
            services.AddSingleton<AadTokenProvider>();
            services.AddScoped<IAppCatBroker, AppCatBroker>();
            return services;
        }
    }
}
