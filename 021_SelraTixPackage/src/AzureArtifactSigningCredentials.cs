using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    /// <summary>
    /// Represents Authentication method.
    /// </summary>
    public class AzureArtifactSigningCredentials : EnumString
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AzureArtifactSigningCredentials"/> class.
        /// </summary>
        /// <param name="name">Credentials type.</param>
        public AzureArtifactSigningCredentials(string name) : base(name) { }

        /// <summary>
        /// Represents EnvironmentCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials EnvironmentCredential = new AzureArtifactSigningCredentials(nameof(EnvironmentCredential));

        /// <summary>
        /// Represents ManagedIdentityCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials ManagedIdentityCredential = new AzureArtifactSigningCredentials(nameof(ManagedIdentityCredential));

        /// <summary>
        /// Represents WorkloadIdentityCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials WorkloadIdentityCredential = new AzureArtifactSigningCredentials(nameof(WorkloadIdentityCredential));

        /// <summary>
        /// Represents SharedTokenCacheCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials SharedTokenCacheCredential = new AzureArtifactSigningCredentials(nameof(SharedTokenCacheCredential));

        /// <summary>
        /// Represents VisualStudioCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials VisualStudioCredential = new AzureArtifactSigningCredentials(nameof(VisualStudioCredential));

        /// <summary>
        /// Represents AzureCliCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials AzureCliCredential = new AzureArtifactSigningCredentials(nameof(AzureCliCredential));

        /// <summary>
        /// Represents AzurePowerShellCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials AzurePowerShellCredential = new AzureArtifactSigningCredentials(nameof(AzurePowerShellCredential));

        /// <summary>
        /// Represents AzureDeveloperCliCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials AzureDeveloperCliCredential = new AzureArtifactSigningCredentials(nameof(AzureDeveloperCliCredential));

        /// <summary>
        /// Represents InteractiveBrowserCredential authentication method.
        /// </summary>
        public static readonly AzureArtifactSigningCredentials InteractiveBrowserCredential = new AzureArtifactSigningCredentials(nameof(InteractiveBrowserCredential));

    }
}
