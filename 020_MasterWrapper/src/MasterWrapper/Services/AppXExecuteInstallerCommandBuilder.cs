namespace MasterWrapper.Services;

/// <summary>
/// An .appx package installs like an .msix package.
/// </summary>
internal class AppXExecuteInstallerCommandBuilder : MsixExecuteInstallerCommandBuilder
{
	public override string SupportedFileExtension()
	{
		return ".appx";
	}
}
