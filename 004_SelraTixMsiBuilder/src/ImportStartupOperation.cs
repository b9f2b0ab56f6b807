/*
 * Registers package startup entries in one of two ways. Login entries become Run registry values
 * under a component, and after-install entries become conditional custom actions in
 * InstallExecuteSequence. When at least one after-install action was added, the existing sequence
 * numbers are adjusted around the shared sequence value. Entries of any other startup type are
 * ignored.
 */
using System.IO;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportStartupOperation : IMsiBuildOperation
	{
		/// <summary>
		/// Every launch custom action is scheduled at this same sequence number.
		/// </summary>
		private const int AfterInstallCASequence = 6550;

		public void Build(BuilderContext context)
		{
			if (context.Package.Startup.IsEmpty())
			{
				return;
			}

			// UpdateSequences runs once after the loop, not once per entry, and only if an
			// after-install action was added.
			bool afterInstallHit = false;

			foreach (Startup startup in context.Package.Startup)
			{
				if (startup.Type == StartupType.OnLogin)
				{
					ProcessOnLoginStartup(context, startup);
				}
				else if (startup.Type == StartupType.AfterInstall)
				{
					ProcessAfterInstallStartup(context, startup);
					afterInstallHit = true;
				}
			}

			if (afterInstallHit)
			{
				MsiDatabaseUtils.UpdateSequences(context.InstallExecuteSequenceTable, AfterInstallCASequence);
			}
		}

		private void ProcessOnLoginStartup(BuilderContext context, Startup startup)
		{
			MsiDataRow regRow = context.RegistryTable.CreateRow();

			// Add a component to serve as the keypath for the registry entries.
			string registryComponentKey = CreateComponent(context, startup);

			regRow["Registry"].Value = context.RegistryUCVG.GenerateUniqueFor("Reg");
			// Root 2 in the Registry table is HKEY_LOCAL_MACHINE, so the Run entry applies to all
			// users.
			regRow["Root"].Value = 2;
			regRow["Key"].Value = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
			// The value name is the executable name without extension; two entries for the same
			// executable name would share one Run value.
			regRow["Name"].Value = Path.GetFileNameWithoutExtension(startup.Executable);
			// The formatted path is quoted so spaces survive, and the arguments follow after a
			// space. For C:\App\a.exe with "-x", the value is "C:\App\a.exe" -x, with the path in
			// quotes.
			regRow["Value"].Value = "\"" + context.ConvertToFormatted(startup.Executable) + "\" "
				+ startup.Arguments;

			regRow["Component_"].Value = registryComponentKey;
			context.RegistryTable.AddRow(regRow);
		}

		private void ProcessAfterInstallStartup(BuilderContext context, Startup startup)
		{
			MsiDataRow customActionRow = context.CustomActionTable.CreateRow();
			string customActionKey = context.CustomActionTableUCVG.GenerateUniqueFor("MP_LaunchApp");
			customActionRow["Action"].Value = customActionKey;
			customActionRow["Type"].Value = 1234;
			customActionRow["Source"].Value = context.FindFileKey(startup.Executable);
			customActionRow["Target"].Value = startup.Arguments;
			context.CustomActionTable.AddRow(customActionRow);

			MsiDataRow customActionRowExecSeq = context.InstallExecuteSequenceTable.CreateRow();
			customActionRowExecSeq["Action"].Value = customActionKey;
			// The launch is skipped on maintenance runs, when the product is already installed,
			// and when the DISABLELAUNCH property is set.
			customActionRowExecSeq["Condition"].Value = "NOT Installed AND NOT DISABLELAUNCH";
			customActionRowExecSeq["Sequence"].Value = AfterInstallCASequence;
			context.InstallExecuteSequenceTable.AddRow(customActionRowExecSeq);
		}

		/// <summary>
		/// Returns the component of the executable when it has one. Otherwise it returns the shared
		/// "HKLM_C" component, creating it only the first time so repeated calls do not insert
		/// duplicates.
		/// </summary>
		private string CreateComponent(BuilderContext context, Startup startup)
		{
			// Use the component that the executable belongs to (if there is one).
			string componentKey = context.FindFileComponentKey(startup.Executable);
			if (componentKey != null)
			{
				return componentKey;
			}

			// If the component hasn't been added, add one for the registry component
			componentKey = "HKLM_C";
			if (context.ComponentTable.FindRows().Where("Component", componentKey).GetSingleResult() == null)
			{
				MsiDatabaseUtils.InsertNewComponent(context.ComponentTable, context.FeatureTable,
					context.FeatureComponentTable, componentKey, 0, null);
			}

			return componentKey;
		}
	}
}
