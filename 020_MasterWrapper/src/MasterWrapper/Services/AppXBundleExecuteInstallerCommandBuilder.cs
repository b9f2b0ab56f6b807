namespace MasterWrapper.Services;

/// <summary>
/// An .appxbundle installs like an .msixbundle.
/// </summary>
internal class AppXBundleExecuteInstallerCommandBuilder : MsixBundleExecuteInstallerCommandBuilder
{
	public override string SupportedFileExtension()
	{
		return ".appxbundle";
	}
}
