// Stands in for Microsoft.Graph.Beta's GraphServiceClient, which NuGet does not serve here. Intune is a server that
// commands other machines and cannot be had: the client builds its request URLs as the real one does, and every
// request fails with an ApiException saying that the service is not available here. No result is ever faked.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph.Beta.DeviceAppManagement;
using Microsoft.Graph.Beta.Groups;
using Microsoft.Graph.Beta.Organization;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta
{
    public class GraphServiceClient : BaseRequestBuilder, IDisposable
    {
        public GraphServiceClient(IAuthenticationProvider authenticationProvider, string? baseUrl = null)
            : base(new UnavailableRequestAdapter(), "{+baseurl}", new Dictionary<string, object>())
        {
            RequestAdapter.BaseUrl = baseUrl ?? "https://graph.microsoft.com/beta";
            PathParameters.TryAdd("baseurl", RequestAdapter.BaseUrl);
        }

        public new IRequestAdapter RequestAdapter => base.RequestAdapter;

        public DeviceAppManagementRequestBuilder DeviceAppManagement => new(PathParameters, base.RequestAdapter);

        public GroupsRequestBuilder Groups => new(PathParameters, base.RequestAdapter);

        public OrganizationRequestBuilder Organization => new(PathParameters, base.RequestAdapter);

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The one answer every request gets here.
    /// </summary>
    internal static class ServiceUnavailable
    {
        internal static ApiException For(RequestInformation request) =>
            new($"The Intune service (Microsoft Graph beta) is not available here; {request.HttpMethod} {request.URI} was not sent.");

        internal static Task<T> Send<T>(RequestInformation request) => Task.FromException<T>(For(request));

        internal static Task Send(RequestInformation request) => Task.FromException(For(request));

        internal static RequestInformation Request<T>(Method method, string urlTemplate, Dictionary<string, object> pathParameters, Action<RequestConfiguration<T>>? requestConfiguration)
            where T : class, new()
        {
            var request = new RequestInformation(method, urlTemplate, pathParameters);
            request.Configure(requestConfiguration);
            return request;
        }
    }

    /// <summary>
    /// Request adapter of the stand-in client: holds the base URL and sends nothing.
    /// </summary>
    internal class UnavailableRequestAdapter : IRequestAdapter
    {
        public string? BaseUrl { get; set; }

        public ISerializationWriterFactory SerializationWriterFactory =>
            throw new NotSupportedException("The stand-in Graph client serializes nothing: the Intune service is not available here.");

        public void EnableBackingStore(IBackingStoreFactory backingStoreFactory)
        {
        }

        public Task<ModelType?> SendAsync<ModelType>(RequestInformation requestInfo, ParsableFactory<ModelType> factory, Dictionary<string, ParsableFactory<IParsable>>? errorMapping = null, CancellationToken cancellationToken = default)
            where ModelType : IParsable => ServiceUnavailable.Send<ModelType?>(requestInfo);

        public Task<IEnumerable<ModelType>?> SendCollectionAsync<ModelType>(RequestInformation requestInfo, ParsableFactory<ModelType> factory, Dictionary<string, ParsableFactory<IParsable>>? errorMapping = null, CancellationToken cancellationToken = default)
            where ModelType : IParsable => ServiceUnavailable.Send<IEnumerable<ModelType>?>(requestInfo);

        public Task<ModelType?> SendPrimitiveAsync<ModelType>(RequestInformation requestInfo, Dictionary<string, ParsableFactory<IParsable>>? errorMapping = null, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<ModelType?>(requestInfo);

        public Task<IEnumerable<ModelType>?> SendPrimitiveCollectionAsync<ModelType>(RequestInformation requestInfo, Dictionary<string, ParsableFactory<IParsable>>? errorMapping = null, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<IEnumerable<ModelType>?>(requestInfo);

        public Task SendNoContentAsync(RequestInformation requestInfo, Dictionary<string, ParsableFactory<IParsable>>? errorMapping = null, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send(requestInfo);

        public Task<T?> ConvertToNativeRequestAsync<T>(RequestInformation requestInfo, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<T?>(requestInfo);
    }
}
