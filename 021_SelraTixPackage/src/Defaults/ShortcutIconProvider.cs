/*
 * Picks a shortcut's default icon from the package file whose target path matches the shortcut's
 * target. It returns null, leaving the icon unset, in three cases: the target's extension is not
 * .ico, .png, .exe or .dll; the package has no file entries; or no entry matches.
 */
using System;
using System.IO;
using System.Linq;

using SelraTix.Commons;

namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("Icon extracted from shortcut's <code>$.target</code>.", false)]
public class ShortcutIconProvider : IDefaultValueProvider<Shortcut, IconSource>
{
	public IconSource Provide(BasePackage package, Shortcut propertyHolder)
	{
		var extension = Path.GetExtension(propertyHolder.Target);

		const StringComparison i = StringComparison.OrdinalIgnoreCase;

		if (".ico".Equals(extension, i) == false &&
			".png".Equals(extension, i) == false &&
			".exe".Equals(extension, i) == false &&
			".dll".Equals(extension, i) == false)
		{
			return null;
		}

		if (package.FileSystemEntries.IsEmpty())
		{
			return null;
		}

		// Compares whole target paths ignoring case and takes the source path of the first
		// matching entry.
		var sourcePath = package.FileSystemEntries
			.Where(fse => string.Equals(fse.TargetPath, propertyHolder.Target, StringComparison.OrdinalIgnoreCase))
			.Select(fse => fse.SourcePath)
			.FirstOrDefault();

		if (sourcePath.IsEmpty())
		{
			return null;
		}

		return IconSource.FromPath(sourcePath);
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (Shortcut)propertyHolder);
	}
}
