/*
 * Fills the manifest's identity, properties, logo, resources, target device family and
 * capabilities from the request and from fixed values. It replaces the identity that the builder
 * set up with only the name, and it adds the store logo as a package asset. MsixBuilder runs it
 * first in both build paths.
 */
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    internal class InitManifestOperation: IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            context.Manifest.Identity = new CT_Identity
            {
                Name = context.Request.PackageName,
                Publisher = context.Request.Publisher,
                Version = context.Request.Version,
                ProcessorArchitecture = context.Request.ProcessorArchitecture,
                ProcessorArchitectureSpecified = true
            };
            context.Manifest.Properties = new CT_Properties
            {
                DisplayName = context.Request.PackageDisplayName,
                PublisherDisplayName = context.Request.PublisherDisplayName,
                Description = context.Request.PackageDisplayName,
                PackageIntegrity = new PackageIntegrity
                {
                    Content = new CT_Enforcement
                    {
                        Enforcement = ST_Enforcement.on
                    }
                }
            };
            // AddAsset returns the unqualified path under AssetsDir, which becomes the logo
            // reference; with no logo in the request, an embedded resource image is used instead.
            if (context.Request.StoreLogo != null)
                context.Manifest.Properties.Logo = MsixAssetHandler.AddAsset(context, "StoreLogo.png", context.Request.StoreLogo);
            else
                context.Manifest.Properties.Logo = MsixAssetHandler.AddAsset(context, "StoreLogo.png", Properties.Resources.StoreLogo);
            context.Manifest.Resources = new []
            {
                new CT_ResourcesResource { Language = "en-us" }
            };
            context.Manifest.Dependencies = new CT_Dependencies
            {
                TargetDeviceFamily = new CT_DependenciesTargetDeviceFamily[]
                {
                    new CT_DependenciesTargetDeviceFamily
                    {
                        // One desktop device family with fixed minimum and max-tested versions.
                        Name = "Windows.Desktop",
                        MinVersion = "10.0.16299.0",
                        MaxVersionTested = "10.0.22581.0"
                    }
                }
            };
            // The capability array is created here with runFullTrust as its one entry.
            context.Manifest.Capabilities = new CT_Capabilities
            {
                CustomCapabilityChoice = new Capability2[]
                {
                    new Capability2 { Name = "runFullTrust" }
                }
            };
        }
    }
}
