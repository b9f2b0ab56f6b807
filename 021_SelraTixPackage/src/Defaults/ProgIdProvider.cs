/*
 * Defaults a file association's ProgId to its file type plus "_auto_file", so FileType "txt" gives
 * "txt_auto_file". An unset type yields just "_auto_file".
 */
namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("Depends on $.fileType property - \"$.fileType_auto_file\", for example, \"txt_auto_file\".", false)]
public class ProgIdProvider : IDefaultValueProvider<FileAssociation, string>
{
	public string Provide(BasePackage package, FileAssociation propertyHolder)
	{
		return $"{propertyHolder.FileType}_auto_file";
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (FileAssociation)propertyHolder);
	}
}
