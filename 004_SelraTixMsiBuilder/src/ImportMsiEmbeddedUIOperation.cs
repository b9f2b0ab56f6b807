/*
 * Copies the embedded installer UI files from an "EmbeddedUI" folder beside the running executable
 * into the MsiEmbeddedUI table. It then writes the dialog's settings as Property rows and its list
 * of apps to offer after install as rows of MPPromptAppsAfterInstallTable. The elevator executable
 * is handled apart from the other files: it is renamed for the package, optionally signed, stored,
 * and then removed from the temp directory. Build does nothing unless the package defines an
 * InstallDialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using SelraTix.Signature.Builder;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportMsiEmbeddedUIOperation : IMsiBuildOperation
	{
		public void Build(BuilderContext context)
		{
			// Without an InstallDialog no UI files, properties or prompt rows are written, so the
			// package keeps its default UI.
			if (context.Package.InstallDialog == null)
			{
				return;
			}

			context.ProgressCallback.SetMessage("Adding install dialog...");

			// The folder is found next to the entry assembly, not the current directory.
			// Directory.EnumerateFiles throws if that folder does not exist.
			string embeddedUiFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "EmbeddedUI");
			foreach (string file in Directory.EnumerateFiles(embeddedUiFolder))
			{
				string fileName = Path.GetFileName(file);
				if ("SelraTix.Msi.EmbeddedUI.Elevator.exe".Equals(fileName, StringComparison.OrdinalIgnoreCase))
				{
					// The elevator is only embedded when the package has dependencies; otherwise
					// the file is skipped entirely.
					if (context.Package.PackageDependencies.IsEmpty())
					{
						continue;
					}

					MsiDataRow messageHandlerRow = context.MsiEmbeddedUITable.CreateRow();
					// Underscores are stripped from the formatted key, so if FormatKey returned
					// "My_App" the row key would be "MyApp.Installer.Elevator".
					string elevatorAssembly = MsiDatabaseUtils.FormatKey(context.Package.PackageName, null, 1000).Replace("_", string.Empty);
					messageHandlerRow["MsiEmbeddedUI"].Value = elevatorAssembly + ".Installer.Elevator";

					messageHandlerRow["FileName"].Value = context.Package.PackageName + " Installer Elevator.exe";

					messageHandlerRow["Attributes"].Value = 0;

					// The copy is given a package-specific name in the package temp directory.
					// File.Copy does not overwrite, so a leftover file of the same name makes this
					// throw.
					string elevatorFilePath = Path.Combine(context.Package.TempDirectory, context.Package.PackageName + " Installer Elevator.exe");
					Directory.CreateDirectory(context.Package.TempDirectory);
					File.Copy(file, elevatorFilePath);

					// Signing happens on the temp copy before it is read, so the stored bytes are
					// the signed ones. The subject is the name and version with trailing spaces
					// trimmed, which covers an empty version.
					if (context.Package.DigitalSignature != null)
					{
						string subjectName = (context.Package.PackageName + " " + context.Package.Version).TrimEnd();
						new DigitalSignatureBuilder().SignFile(context.Package, elevatorFilePath, context.ProgressCallback, subjectName);
					}

					// The row is added while the stream is still open; the stream closes when the
					// block ends, and only then is the temp copy deleted.
					using (FileStream elevatorStream = File.OpenRead(elevatorFilePath))
					{
						messageHandlerRow["Data"].Value = elevatorStream;
						context.MsiEmbeddedUITable.AddRow(messageHandlerRow, null);
					}

					File.Delete(elevatorFilePath);
				}
				else
				{
					using (FileStream fileStream = File.OpenRead(file))
					{
						MsiDataRow embeddedUiRow = context.MsiEmbeddedUITable.CreateRow();
						// This file name contains a space and a hyphen, so it gets a fixed key
						// instead of the name without its extension.
						if ("Third-party notices.txt".Equals(fileName, StringComparison.OrdinalIgnoreCase))
						{
							embeddedUiRow["MsiEmbeddedUI"].Value = "Third.party.notices";
						}
						else
						{
							embeddedUiRow["MsiEmbeddedUI"].Value = Path.GetFileNameWithoutExtension(file);
						}

						embeddedUiRow["FileName"].Value = fileName;

						// Only the host DLL gets a MessageFilter and Attributes 3. Every other
						// file, including any not named here, is stored with Attributes 0, which
						// Windows Installer treats as a supporting file rather than the UI DLL.
						if ("SelraTix.Msi.EmbeddedUI.Host.dll".Equals(fileName, StringComparison.OrdinalIgnoreCase))
						{
							embeddedUiRow["MessageFilter"].Value = 0x02007FBF;
							embeddedUiRow["Attributes"].Value = 3;
						}
						else
						{
							embeddedUiRow["Attributes"].Value = 0;
						}

						embeddedUiRow["Data"].Value = fileStream;
						context.MsiEmbeddedUITable.AddRow(embeddedUiRow, null);
					}
				}
			}

			// Each dialog setting becomes a property only when it is non-empty; empty settings
			// leave any existing property untouched.
			if (context.Package.InstallDialog.PackageDescription.IsNotEmpty())
			{
				AddProperty(context.PropertyTable, "MpDescription", context.Package.InstallDialog.PackageDescription);
			}

			if (context.Package.InstallDialog.PrimaryAccent.IsNotEmpty())
			{
				AddProperty(context.PropertyTable, "MpPrimaryAccent", context.Package.InstallDialog.PrimaryAccent);
			}

			if (context.Package.InstallDialog.PublisherUrl.IsNotEmpty())
			{
				AddProperty(context.PropertyTable, "MpPublisherUrl", context.Package.InstallDialog.PublisherUrl);
			}

			if (context.Package.InstallDialog.ReleaseNotesUrl.IsNotEmpty())
			{
				AddProperty(context.PropertyTable, "MpReleaseNotesUrl", context.Package.InstallDialog.ReleaseNotesUrl);
			}

			if (context.Package.InstallDialog.EulaUrl.IsNotEmpty())
			{
				AddProperty(context.PropertyTable, "MpTncUrl", context.Package.InstallDialog.EulaUrl);
			}

			if (context.Package.InstallDialog.PromptAppsAfterInstall.IsNotEmpty())
			{
				// Rows are written in list order, and the index is stored as Ordering, so the
				// first app gets 0, the second 1, and so on.
				for(int i = 0; i < context.Package.InstallDialog.PromptAppsAfterInstall.Count; ++i)
				{
					MsiPromptAppsAfterInstall promptAppAfterInstall = context.Package.InstallDialog.PromptAppsAfterInstall[i];
					MsiDataRow promptAppAfterInstallRow = context.MPPromptAppsAfterInstallTable.CreateRow();
					promptAppAfterInstallRow["DisplayName"].Value = promptAppAfterInstall.DisplayName;
					promptAppAfterInstallRow["File_"].Value = context.FindFileKey(promptAppAfterInstall.File);
					promptAppAfterInstallRow["Arguments"].Value = promptAppAfterInstall.Arguments;
					promptAppAfterInstallRow["Ordering"].Value = i;
					context.MPPromptAppsAfterInstallTable.AddRow(promptAppAfterInstallRow, null);
				}
			}
		}

		/// <summary>
		/// Updates the row when the Property table already has one with this name, so a value set
		/// earlier in the package is replaced rather than duplicated; otherwise a new row is added.
		/// </summary>
		private static void AddProperty(MsiDataTable propertyTable, string name, string value)
		{
			MsiDataRow row = propertyTable.FindRows().Where("Property", name).GetSingleResult();
			if(row == null)
			{
				row = propertyTable.CreateRow();
				row["Property"].Value = name;
				row["Value"].Value = value;
				propertyTable.AddRow(row, null);
			}
			else
			{
				// Overwrite values in the package
				row["Value"].Value = value;
			}
		}
	}
}
