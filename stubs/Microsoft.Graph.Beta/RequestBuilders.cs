// Stands in for the request builders of Microsoft.Graph.Beta, which NuGet does not serve here: the paths 034 and 032
// walk. Each builder composes its URL as the real one does; each request fails through ServiceUnavailable, since the
// Intune service cannot be reached from here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions;

namespace Microsoft.Graph.Beta.DeviceAppManagement
{
    public class DeviceAppManagementRequestBuilder : BaseRequestBuilder
    {
        public DeviceAppManagementRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement", pathParameters) { }

        public MobileApps.MobileAppsRequestBuilder MobileApps => new(PathParameters, RequestAdapter);

        public MobileAppCategories.MobileAppCategoriesRequestBuilder MobileAppCategories => new(PathParameters, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps
{
    public class MobileAppsRequestBuilder : BaseRequestBuilder
    {
        private const string Template = "{+baseurl}/deviceAppManagement/mobileApps{?%24filter,%24orderby,%24search,%24select,%24top}";

        public MobileAppsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, Template, pathParameters) { }

        public MobileAppsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter)
            : base(requestAdapter, Template, rawUrl) { }

        public Item.MobileAppItemRequestBuilder this[string position] =>
            new(new Dictionary<string, object>(PathParameters) { ["mobileApp%2Did"] = position }, RequestAdapter);

        public Task<MobileAppCollectionResponse?> GetAsync(Action<RequestConfiguration<MobileAppsRequestBuilderGetQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileAppCollectionResponse?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));

        public Task<MobileApp?> PostAsync(MobileApp body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileApp?>(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));

        public class MobileAppsRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24filter")] public string? Filter { get; set; }
            [QueryParameter("%24orderby")] public string[]? Orderby { get; set; }
            [QueryParameter("%24search")] public string? Search { get; set; }
            [QueryParameter("%24select")] public string[]? Select { get; set; }
            [QueryParameter("%24top")] public int? Top { get; set; }
        }
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item
{
    public class MobileAppItemRequestBuilder : BaseRequestBuilder
    {
        public MobileAppItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}{?%24select}", pathParameters) { }

        public Assign.AssignRequestBuilder Assign => new(PathParameters, RequestAdapter);

        public Categories.CategoriesRequestBuilder Categories => new(PathParameters, RequestAdapter);

        public GraphWin32LobApp.GraphWin32LobAppRequestBuilder GraphWin32LobApp => new(PathParameters, RequestAdapter);

        public Task<MobileApp?> GetAsync(Action<RequestConfiguration<MobileAppItemRequestBuilderGetQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileApp?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));

        public Task<MobileApp?> PatchAsync(MobileApp body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileApp?>(ServiceUnavailable.Request(Method.PATCH, UrlTemplate, PathParameters, requestConfiguration));

        public class MobileAppItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24select")] public string[]? Select { get; set; }
        }
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.Assign
{
    public class AssignRequestBuilder : BaseRequestBuilder
    {
        public AssignRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/assign", pathParameters) { }

        public Task PostAsync(AssignPostRequestBody body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));
    }

    public class AssignPostRequestBody
    {
        public List<MobileAppAssignment>? MobileAppAssignments { get; set; }
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.Categories
{
    public class CategoriesRequestBuilder : BaseRequestBuilder
    {
        public CategoriesRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/categories", pathParameters) { }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default)
            => ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration);
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp
{
    public class GraphWin32LobAppRequestBuilder : BaseRequestBuilder
    {
        public GraphWin32LobAppRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp", pathParameters) { }

        public ContentVersions.ContentVersionsRequestBuilder ContentVersions => new(PathParameters, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions
{
    public class ContentVersionsRequestBuilder : BaseRequestBuilder
    {
        public ContentVersionsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions", pathParameters) { }

        public Item.MobileAppContentItemRequestBuilder this[string position] =>
            new(new Dictionary<string, object>(PathParameters) { ["mobileAppContent%2Did"] = position }, RequestAdapter);

        public Task<MobileAppContent?> PostAsync(MobileAppContent body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileAppContent?>(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item
{
    public class MobileAppContentItemRequestBuilder : BaseRequestBuilder
    {
        public MobileAppContentItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions/{mobileAppContent%2Did}", pathParameters) { }

        public Files.FilesRequestBuilder Files => new(PathParameters, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item.Files
{
    public class FilesRequestBuilder : BaseRequestBuilder
    {
        public FilesRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions/{mobileAppContent%2Did}/files", pathParameters) { }

        public Item.MobileAppContentFileItemRequestBuilder this[string position] =>
            new(new Dictionary<string, object>(PathParameters) { ["mobileAppContentFile%2Did"] = position }, RequestAdapter);

        public Task<MobileAppContentFile?> PostAsync(MobileAppContentFile body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileAppContentFile?>(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item.Files.Item
{
    public class MobileAppContentFileItemRequestBuilder : BaseRequestBuilder
    {
        public MobileAppContentFileItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions/{mobileAppContent%2Did}/files/{mobileAppContentFile%2Did}", pathParameters) { }

        public Commit.CommitRequestBuilder Commit => new(PathParameters, RequestAdapter);

        public RenewUpload.RenewUploadRequestBuilder RenewUpload => new(PathParameters, RequestAdapter);

        public Task<MobileAppContentFile?> GetAsync(Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileAppContentFile?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item.Files.Item.Commit
{
    public class CommitRequestBuilder : BaseRequestBuilder
    {
        public CommitRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions/{mobileAppContent%2Did}/files/{mobileAppContentFile%2Did}/commit", pathParameters) { }

        public Task PostAsync(CommitPostRequestBody body, Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));
    }

    public class CommitPostRequestBody
    {
        public FileEncryptionInfo? FileEncryptionInfo { get; set; }
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileApps.Item.GraphWin32LobApp.ContentVersions.Item.Files.Item.RenewUpload
{
    public class RenewUploadRequestBuilder : BaseRequestBuilder
    {
        public RenewUploadRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileApps/{mobileApp%2Did}/graph.win32LobApp/contentVersions/{mobileAppContent%2Did}/files/{mobileAppContentFile%2Did}/renewUpload", pathParameters) { }

        public Task PostAsync(Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send(ServiceUnavailable.Request(Method.POST, UrlTemplate, PathParameters, requestConfiguration));
    }
}

namespace Microsoft.Graph.Beta.DeviceAppManagement.MobileAppCategories
{
    public class MobileAppCategoriesRequestBuilder : BaseRequestBuilder
    {
        public MobileAppCategoriesRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/deviceAppManagement/mobileAppCategories{?%24select}", pathParameters) { }

        public Task<MobileAppCategoryCollectionResponse?> GetAsync(Action<RequestConfiguration<MobileAppCategoriesRequestBuilderGetQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<MobileAppCategoryCollectionResponse?>(ToGetRequestInformation(requestConfiguration));

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<MobileAppCategoriesRequestBuilderGetQueryParameters>>? requestConfiguration = default)
            => ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration);

        public class MobileAppCategoriesRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24select")] public string[]? Select { get; set; }
        }
    }
}

namespace Microsoft.Graph.Beta.Groups
{
    public class GroupsRequestBuilder : BaseRequestBuilder
    {
        public GroupsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/groups{?%24select,%24top}", pathParameters) { }

        public Task<GroupCollectionResponse?> GetAsync(Action<RequestConfiguration<GroupsRequestBuilderGetQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<GroupCollectionResponse?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));

        public class GroupsRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24select")] public string[]? Select { get; set; }
            [QueryParameter("%24top")] public int? Top { get; set; }
        }
    }
}

namespace Microsoft.Graph.Beta.Organization
{
    public class OrganizationRequestBuilder : BaseRequestBuilder
    {
        public OrganizationRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization", pathParameters) { }

        public Item.OrganizationItemRequestBuilder this[string position] =>
            new(new Dictionary<string, object>(PathParameters) { ["organization%2Did"] = position }, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.Organization.Item
{
    public class OrganizationItemRequestBuilder : BaseRequestBuilder
    {
        public OrganizationItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization/{organization%2Did}{?%24select}", pathParameters) { }

        public Branding.BrandingRequestBuilder Branding => new(PathParameters, RequestAdapter);

        public Task<Microsoft.Graph.Beta.Models.Organization?> GetAsync(Action<RequestConfiguration<OrganizationItemRequestBuilderGetQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<Microsoft.Graph.Beta.Models.Organization?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));

        public class OrganizationItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24select")] public string[]? Select { get; set; }
        }
    }
}

namespace Microsoft.Graph.Beta.Organization.Item.Branding
{
    public class BrandingRequestBuilder : BaseRequestBuilder
    {
        public BrandingRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization/{organization%2Did}/branding", pathParameters) { }

        public Localizations.LocalizationsRequestBuilder Localizations => new(PathParameters, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.Organization.Item.Branding.Localizations
{
    public class LocalizationsRequestBuilder : BaseRequestBuilder
    {
        public LocalizationsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization/{organization%2Did}/branding/localizations", pathParameters) { }

        public Item.OrganizationalBrandingLocalizationItemRequestBuilder this[string position] =>
            new(new Dictionary<string, object>(PathParameters) { ["organizationalBrandingLocalization%2Did"] = position }, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.Organization.Item.Branding.Localizations.Item
{
    public class OrganizationalBrandingLocalizationItemRequestBuilder : BaseRequestBuilder
    {
        public OrganizationalBrandingLocalizationItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization/{organization%2Did}/branding/localizations/{organizationalBrandingLocalization%2Did}", pathParameters) { }

        public SquareLogo.SquareLogoRequestBuilder SquareLogo => new(PathParameters, RequestAdapter);
    }
}

namespace Microsoft.Graph.Beta.Organization.Item.Branding.Localizations.Item.SquareLogo
{
    public class SquareLogoRequestBuilder : BaseRequestBuilder
    {
        public SquareLogoRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter)
            : base(requestAdapter, "{+baseurl}/organization/{organization%2Did}/branding/localizations/{organizationalBrandingLocalization%2Did}/squareLogo", pathParameters) { }

        public Task<Stream?> GetAsync(Action<RequestConfiguration<DefaultQueryParameters>>? requestConfiguration = default, CancellationToken cancellationToken = default)
            => ServiceUnavailable.Send<Stream?>(ServiceUnavailable.Request(Method.GET, UrlTemplate, PathParameters, requestConfiguration));
    }
}
