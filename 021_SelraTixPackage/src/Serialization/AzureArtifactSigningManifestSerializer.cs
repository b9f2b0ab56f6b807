using System.IO;
using System.Linq;
using System.Text.Json;

namespace SelraTix.Package.Serialization
{
    /// <summary>
    /// Writes the JSON manifest consumed by the cloud signing tooling.
    /// </summary>
    public static class AzureArtifactSigningManifestSerializer
    {
        /// <summary>
        /// Null properties are left out, so endpoint or account names that are unset are omitted,
        /// not written as null.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new()
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        };

        public static void Serialize(AzureArtifactSigningSignature digitalSignature)
        {
            // the manifest lists every credential type that is not selected, so it is excluded from authentication
            var sourceData = new
            {
                digitalSignature.Endpoint,
                digitalSignature.CodeSigningAccountName,
                digitalSignature.CertificateProfileName,
                ExcludeCredentials = EnumString.GetValues<AzureArtifactSigningCredentials>()
                    .Except(digitalSignature.Credentials)
                    .Select(es => es.ToString())
                    .ToArray()
            };

            // A bare ManifestFile name gives an empty directory, meaning the current directory,
            // so no directory is created for it.
            var directory = Path.GetDirectoryName(digitalSignature.ManifestFile)!;
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using FileStream createStream = File.Create(digitalSignature.ManifestFile);
            // File.Create overwrites any existing manifest.
            JsonSerializer.Serialize(createStream, sourceData, Options);
        }
    }
}
