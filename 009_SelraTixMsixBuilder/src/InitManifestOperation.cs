/*
 * Fills the manifest's identity, properties, logo, resources, target device family and
 * capabilities from the request, replacing the Identity the caller set and writing the store logo
 * asset through the shared context.
 */
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
	internal class InitManifestOperation : IMsixBuildOperation
	{
		public void Execute(MsixBuildContext context)
		{
            context.ProgressCallback.SetMessage("Initializing manifest...");
			// Replaces the whole Identity, so the unformatted name that MsixBuilder put there does
			// not survive; the Specified flag must be true or the XML serializer leaves the
			// architecture out.
			context.Manifest.Identity = new CT_Identity
			{
				Name = MsixFormatHelpers.FormatIdentityName(context.Request.PackageName),
				Publisher = context.Request.Publisher,
				Version = context.Request.Version,
				ProcessorArchitecture = MsixHelpers.ConvertArchitecture(context.Request.Platform),
				ProcessorArchitectureSpecified = true
			};

			context.Manifest.Properties = new CT_Properties
			{
				DisplayName = context.Request.PackageDisplayName,
				PublisherDisplayName = context.Request.PublisherDisplayName,
				Description = context.Request.PackageDescription,
				PackageIntegrity = new PackageIntegrity { Content = new CT_Enforcement { Enforcement = ST_Enforcement.enabled } }
			};

			// Both the value and its Specified flag are set only on request; otherwise the
			// attribute is absent from the manifest.
			if(context.Request.AllowExternalContent)
            {
				context.Manifest.Properties.AllowExternalContent = true;
				context.Manifest.Properties.AllowExternalContentSpecified = true;
			}

			// Either branch writes the logo files through MsixAssetHandler and stores the
			// unqualified asset path it returns.
			if (context.Request.Icon != null)
			{
				context.Manifest.Properties.Logo = MsixAssetHandler.AddStoreLogo(context, context.Request.Icon);
			}
			else
			{
				context.Manifest.Properties.Logo = MsixAssetHandler.AddStoreLogo(context);
			}

			context.Manifest.Resources = new[]
			{
				new CT_ResourcesResource
				{
					Language = "en-us"
				}
			};

			context.Manifest.Dependencies = new CT_Dependencies
			{
				TargetDeviceFamily = new CT_DependenciesTargetDeviceFamily[]
				{
					new CT_DependenciesTargetDeviceFamily
					{
						// Null request versions fall back to the fixed defaults given here.
						Name = "Windows.Desktop",
						MinVersion = context.Request.MinVersion ?? "10.0.16299.0",
						MaxVersionTested = context.Request.MaxVersionTested ?? "10.0.26100.0"
					}
				}
			};

			context.Manifest.Capabilities = new CT_Capabilities
			{
				CustomCapabilityChoice = new Capability2[] { new Capability2
				{
					Name = "runFullTrust"
				} }
			};
		}
	}
}
