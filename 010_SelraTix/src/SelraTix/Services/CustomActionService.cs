/*
 * Adds Windows Installer sequencing entries to the current MSI database. One path makes sure there
 * is a set-property custom action that copies the PUBLIC environment variable into the PUBLIC
 * property, scheduled just ahead of CostFinalize. The other path inserts a given action with its
 * own sequence and condition. Both leave existing rows as they are. Each table is added to the
 * database only while it is not yet part of it, so a repeated call adds nothing further.
 */
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;


namespace SelraTix.Services
{
	public class CustomActionService
	{
		/// <summary>
		/// Looks up each table or creates it, then delegates to the overload below, which also
		/// attaches any new table to the database.
		/// </summary>
		public void AddPublicFolderCustomAction()
		{
			var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable("CustomAction");
			var installExecuteSequenceTable = MsiDatabaseUtils.FindOrInitPredefinedTable("InstallExecuteSequence");

			AddPublicFolderCustomAction(customActionTable, installExecuteSequenceTable);
		}

		/// <summary>
		/// This method stores CA to the set custom folder based public user Folder.
		/// The source of this CA is PUBLIC and target is a Property [%PUBLIC].
		/// Actions are added to the InstallExecuteSequence right before the CostFinalize action.
		/// </summary>
		public void AddPublicFolderCustomAction(MsiDataTable customActionTable, MsiDataTable installExecuteSequenceTable)
		{
			MsiDataRow customActionRow = customActionTable.FindRows().Where("Action", "CA_Set_PUBLIC_Folder").GetSingleResult();
			// An existing row with this action name is reused, so a second call does not create a
			// duplicate custom action.
			if (customActionRow == null)
			{
				customActionRow = customActionTable.CreateRow();
				customActionRow["Action"].Value = "CA_Set_PUBLIC_Folder";
				customActionRow["Type"].Value = CustomActionTypeConstants.SetProperty;
				customActionRow["Source"].Value = "PUBLIC";
				// [%PUBLIC] is Formatted syntax for the value of the PUBLIC environment variable,
				// which the action stores in the PUBLIC property at install time.
				customActionRow["Target"].Value = "[%PUBLIC]";
				customActionTable.AddRow(customActionRow);
			}

			MsiDataRow installExecuteSequenceRow =
				installExecuteSequenceTable.FindRows().Where("Action", "CA_Set_PUBLIC_Folder").GetSingleResult();
			MsiDataRow costFinalizeActionRow =
				installExecuteSequenceTable.FindRows().Where("Action", "CostFinalize").GetSingleResult();
			if (installExecuteSequenceRow == null)
			{
				installExecuteSequenceRow = installExecuteSequenceTable.CreateRow();
				installExecuteSequenceRow["Action"].Value = "CA_Set_PUBLIC_Folder";
				if (costFinalizeActionRow != null)
				{
					// The action gets the step just before CostFinalize, so the property holds its
					// value when directories are resolved. For example, CostFinalize at 1000 gives
					// 999.
					installExecuteSequenceRow["Sequence"].Value = costFinalizeActionRow["Sequence"].Value.ToInt() - 1;
				}
				else
				{
					// Fixed fallback sequence, used when the table has no CostFinalize row.
					installExecuteSequenceRow["Sequence"].Value = 954;
				}
				installExecuteSequenceTable.AddRow(installExecuteSequenceRow);
			}

			var database = MsiDatabaseManager.GetDatabase();

			// Tables from FindOrInitPredefinedTable may be new and not yet in the database. They
			// are attached only when that has not happened.
			if (!customActionTable.AddedToDatabase)
			{
				database.AddTable(customActionTable);
			}

			if (!installExecuteSequenceTable.AddedToDatabase)
			{
				database.AddTable(installExecuteSequenceTable);
			}
		}

		/// <summary>
		/// Adds the action only if no row with that name exists. An existing row keeps its own
		/// sequence and condition. A null condition leaves the Condition column empty, which
		/// Windows Installer treats as always true.
		/// </summary>
		public void AddStandartAction(string action, int actionSequence, string actionCondition = null)
		{
			var installExecuteSequenceTable = MsiDatabaseManager.GetDatabase().FindTable("InstallExecuteSequence") ??
											  MsiDatabaseManager.GetDatabase()
																.CreatePredefinedTable("InstallExecuteSequence");
			MsiDataRow installExecuteSequenceRow =
				installExecuteSequenceTable.FindRows().Where("Action", action).GetSingleResult();


			if (installExecuteSequenceRow == null)
			{
				installExecuteSequenceRow = installExecuteSequenceTable.CreateRow();
				installExecuteSequenceRow["Action"].Value = action;
				installExecuteSequenceRow["Condition"].Value = actionCondition;
				installExecuteSequenceRow["Sequence"].Value = actionSequence;
				installExecuteSequenceTable.AddRow(installExecuteSequenceRow);
			}

			if (!installExecuteSequenceTable.AddedToDatabase)
			{
				MsiDatabaseManager.GetDatabase().AddTable(installExecuteSequenceTable);
			}
		}
	}
}
