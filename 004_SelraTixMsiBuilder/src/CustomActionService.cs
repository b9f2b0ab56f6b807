/*
 * Registers a set-property custom action that fills the PUBLIC property, and adds standard actions
 * to the InstallExecuteSequence table of the current MSI database. Each path first looks for a row
 * by its Action value and creates one only when none exists, so repeated calls leave a single row.
 * After the rows are handled, any table not yet attached to the database from
 * MsiDatabaseManager.GetDatabase is attached, so tables created on the fly end up in the package.
 */
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
    public class CustomActionService
    {
        public void AddPublicFolderCustomAction()
        {
            // Both tables come from FindOrInitPredefinedTable; the overload below checks
            // AddedToDatabase on each and attaches any that are not yet in the database.
            var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.CustomAction.ToString());
            var installExecuteSequenceTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.InstallExecuteSequence.ToString());
            AddPublicFolderCustomAction(customActionTable, installExecuteSequenceTable);
        }

        public void AddPublicFolderCustomAction(MsiDataTable customActionTable, MsiDataTable installExecuteSequenceTable)
        {
            // The same name is the key in both tables, and it links the CustomAction row to its
            // sequence row.
            const string caSetPubFolder = "CA_Set_PUBLIC_Folder";

            var custActionRow = customActionTable.FindRows()
                                                    .Where(WellknownDbFields.Action, caSetPubFolder)
                                                    .GetSingleResult();
            
            // add CA to tell MSI how to resolve PUBLIC folder
            if (custActionRow == null)
            {
                custActionRow = customActionTable.CreateRow();
                // SetProperty with Source PUBLIC and Target [%PUBLIC] sets the PUBLIC property to
                // the PUBLIC environment variable, using MSI formatted-text syntax.
                custActionRow[WellknownDbFields.Action].Value = caSetPubFolder;
			    custActionRow[WellknownDbFields.Type].Value = CustomActionTypes.SetProperty;
			    custActionRow[WellknownDbFields.Source].Value = "PUBLIC";
			    custActionRow[WellknownDbFields.Target].Value = "[%PUBLIC]";
			    customActionTable.AddRow(custActionRow);
            }

            var installExecSeqRow = installExecuteSequenceTable.FindRows()
                                                                .Where(WellknownDbFields.Action, caSetPubFolder)
                                                                .GetSingleResult();
            
            // run CA early in the sequence          
            if (installExecSeqRow == null)        
            {
                installExecSeqRow = installExecuteSequenceTable.CreateRow();
                installExecSeqRow[WellknownDbFields.Action].Value = caSetPubFolder;

                // The action is placed one step before CostFinalize; for example, a CostFinalize
                // sequence of 1000 gives 999.
                var costFinalize = installExecuteSequenceTable.FindRows()
                                                                .Where(WellknownDbFields.Action, MsiStandardActions.CostFinalize)
                                                                .GetSingleResult();
                if (costFinalize != null)
                {
                    installExecSeqRow[WellknownDbFields.Sequence].Value = (costFinalize[WellknownDbFields.Sequence].Value).ToInt() - 1;
                }
                else
                {
                    // Without a CostFinalize row, a fixed sequence number is used instead.
                    installExecSeqRow[WellknownDbFields.Sequence].Value = 954;
                }

                installExecuteSequenceTable.AddRow(installExecSeqRow);
            }

            // Tables are attached only after their rows are added, and only once, guarded by
            // AddedToDatabase.
            if (!customActionTable.AddedToDatabase)
            {
                var database = MsiDatabaseManager.GetDatabase();
                database.AddTable(customActionTable);
            }

            if (!installExecuteSequenceTable.AddedToDatabase)
            {
                var database = MsiDatabaseManager.GetDatabase();
                database.AddTable(installExecuteSequenceTable);
            }
        }

        /// <summary>
        /// An existing row with the same Action is left as it is, so the passed sequence and
        /// condition are then ignored. A null actionCondition leaves the Condition column null.
        /// </summary>
        public void AddStandartAction(string action, int actionSequence, string actionCondition = null)
        {
            // Unlike the PUBLIC folder path, this looks the table up in the current database and
            // creates a predefined one only when it is missing.
            var installExecSeqTable = MsiDatabaseManager.GetDatabase()
                                                            .FindTable(MsiTable.InstallExecuteSequence.ToString());

            if (installExecSeqTable == null)
            {
                installExecSeqTable = MsiDatabaseManager.GetDatabase()
                                                            .CreatePredefinedTable(MsiTable.InstallExecuteSequence.ToString());
            }

            var installExecSeqRow = installExecSeqTable.FindRows()
                                                        .Where(WellknownDbFields.Action, action)
                                                        .GetSingleResult();

            if (installExecSeqRow == null)
            {
                installExecSeqRow = installExecSeqTable.CreateRow();
                installExecSeqRow[WellknownDbFields.Action].Value = action;
                installExecSeqRow[WellknownDbFields.Condition].Value = actionCondition;
                installExecSeqRow[WellknownDbFields.Sequence].Value = actionSequence;
                installExecSeqTable.AddRow(installExecSeqRow);
            }

            // A newly created table is attached after its first row is added.
            if (!installExecSeqTable.AddedToDatabase)
            {
                var database = MsiDatabaseManager.GetDatabase();
                database.AddTable(installExecSeqTable);
            }
        }
    }
}
