/*
 * Chooses a shortcut's default folder under the Start Menu Programs folder in %PROGRAMDATA%. It
 * adds a subfolder named after the package when more than one shortcut or URL shortcut leaves its
 * location empty. The count lives in static fields because the applier creates a fresh provider
 * instance for every shortcut.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SelraTix.Commons;

namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("<code>%PROGRAMDATA%\\Microsoft\\Windows\\Start Menu\\Programs\\</code> or <code>%PROGRAMDATA%\\Microsoft\\Windows\\Start Menu\\Programs\\$.packageName</code> if there is more than one shortcut in package.", false)]
public class ShortcutLocationProvider : IDefaultValueProvider<object, string>
{
	/// <summary>
	/// The count is cached per package type and cleared when a different package is processed,
	/// so each package uses its own number of shortcuts.
	/// </summary>
	private static readonly IDictionary<System.Type, int> TotalShortcutsWithEmptyLocation = new Dictionary<System.Type, int>();

	private static BasePackage LastPackage;

	public string Provide(BasePackage package, object propertyHolder)
	{
		var windowsStartMenuPath = Environment.ExpandEnvironmentVariables("%PROGRAMDATA%\\Microsoft\\Windows\\Start Menu\\Programs\\");

		if (!ReferenceEquals(LastPackage, package))
		{
			TotalShortcutsWithEmptyLocation.Clear();
			LastPackage = package;
		}

		// Counting only once matters: after the first shortcut receives a location, a recount
		// would find one fewer empty location.
		if (!TotalShortcutsWithEmptyLocation.TryGetValue(package.GetType(), out var totalShortcuts))
		{
			totalShortcuts = 
				(package.Shortcuts?.Count(shrt => shrt.Location.IsEmpty()) ?? 0) 
				+ (package.UrlShortcuts?.Count(shrt => shrt.Location.IsEmpty()) ?? 0);

			TotalShortcutsWithEmptyLocation[package.GetType()] = totalShortcuts;
		}

		// For example, two shortcuts with empty locations give ...\Programs\MyApp, while a single
		// one gives ...\Programs\ itself.
		if (totalShortcuts > 1)
		{
			return Path.Combine(windowsStartMenuPath, package.PackageName);
		}

		return windowsStartMenuPath;
	}

	/// <summary>
	/// This is explicit because, with T1 as object, both Provide signatures take the same
	/// parameters and differ only in return type.
	/// </summary>
	object IDefaultValueProvider.Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, propertyHolder);
	}
}
