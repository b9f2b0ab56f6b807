/*
 * Defaults a shortcut's name to its target's file name without the extension, so "C:\App\tool.exe"
 * gives "tool". A null target gives null.
 */
using System.IO;

namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("File name from the shortcut's $.target property minus the file extension.", false)]
public class ShortcutNameProvider : IDefaultValueProvider<Shortcut, string>
{
	public string Provide(BasePackage package, Shortcut propertyHolder)
	{
		return Path.GetFileNameWithoutExtension(propertyHolder.Target);
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (Shortcut)propertyHolder);
	}
}
