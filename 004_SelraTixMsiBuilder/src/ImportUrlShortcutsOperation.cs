/*
 * Creates an Internet shortcut for each package URL shortcut. Each one is an IniFile row that
 * writes the URL into a .url file, under a new component of its own registered through
 * InsertNewComponent.
 */
using System.IO;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportUrlShortcutsOperation : IMsiBuildOperation
	{
		public void Build(BuilderContext context)
		{
			if (context.Package.UrlShortcuts.IsEmpty())
			{
				return;
			}

			context.ProgressCallback.SetMessage("Adding url shortcuts...");

			foreach (var urlShortcut in context.Package.UrlShortcuts)
			{
				// A fresh unique component per shortcut, so each .url file is installed and
				// removed independently.
				string componentKey = context.ComponentUCVG.GenerateUniqueFor(urlShortcut.Name);
				MsiDataRow inifileRow = context.IniFileTable.CreateRow();

				// Add one IniFile per URL.
				inifileRow["IniFile"].Value = context.IniFileUCVG.GenerateUniqueFor(urlShortcut.Name);
				inifileRow["FileName"].Value = FormatFileName(context, urlShortcut.Name);
				// The target directory key is looked up from the shortcut location.
				inifileRow["DirProperty"].Value = context.FindDirectoryKey(urlShortcut.Location);
				inifileRow["Section"].Value = "InternetShortcut";
				inifileRow["Key"].Value = "URL";
				inifileRow["Value"].Value = urlShortcut.Url;
				inifileRow["Action"].Value = 0; // Will create the file if it does not exist
				inifileRow["Component_"].Value = componentKey;

				context.IniFileTable.AddRow(inifileRow);
				// The component is inserted after the IniFile row that refers to it, with the same
				// generated key.
				MsiDatabaseUtils.InsertNewComponent(context.ComponentTable, context.FeatureTable, context.FeatureComponentTable, componentKey, 0, null);
			}
		}

		/// <summary>
		/// Forces the .url extension before formatting, so "Docs" or "Docs.txt" becomes "Docs.url";
		/// the IniFile short-name generator shared through the context is passed to the formatter.
		/// </summary>
		private static string FormatFileName(BuilderContext context, string shortcutName)
		{
			return DbFileNameUtils.FormatFileName(Path.ChangeExtension(shortcutName, ".url"), context.IniFileShortNameGenerator);
		}
	}
}
