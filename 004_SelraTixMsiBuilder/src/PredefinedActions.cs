/*
 * Adds a custom action file to an MSI Binary table, and writes a pair of custom actions together
 * with their InstallExecuteSequence rows. AddBinary reads the file from a Custom Actions folder
 * next to the running assembly. AddPredefinedCustomAction creates the main action and a
 * set-property action whose Source is the main action's generated name, then schedules both
 * actions.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelraTix.Database;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
	public class PredefinedActions
	{
		public static void AddBinary(string fileName, MsiDataTable binaryTable)
		{
			// An existing row whose Name is fileName turns the call into a no-op, so repeated
			// calls store the file only once.
			if (binaryTable.FindRows().Where("Name", fileName).GetSingleResult().IsNotEmpty())
			{
				return;
			}

            var path = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Custom Actions"), fileName);
			if (File.Exists(path))
			{
				// The stream is disposed as soon as AddRow returns, so the row's Data refers to an
				// open stream only while AddRow runs.
				using (var fileStream = File.Open(path, FileMode.Open, FileAccess.Read))
				{
					var newRow = binaryTable.CreateRow();
					newRow["Name"].Value = fileName;
					newRow["Data"].Value = fileStream;
					binaryTable.AddRow(newRow);
				}
            }
            else
            {
                throw new AppRuntimeException(fileName + " missing from: \"" + Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Custom Actions") + "\"");
            }
        }

		public static void AddPredefinedCustomAction(MsiDataTable customActionTable, string customAction, string setCustomAction, string source, string target, string setTarget, string condition, int sequence)
		{
            var customActionRows = new List<MsiDataRow>();
			var caRow = customActionTable.CreateRow();
			var custActionName = MsiDatabaseUtils.GenerateUniqueKey(customActionTable, "Action", customAction);
            caRow["Action"].Value = custActionName;
			caRow["Type"].Value = 3073;
			caRow["Source"].Value = source;
			caRow["Target"].Value = target;
            customActionRows.Add(caRow);

            //Setup Custom Action
            var setcaRow = customActionTable.CreateRow();
            var setCustActionName = MsiDatabaseUtils.GenerateUniqueKey(customActionTable, "Action", setCustomAction);
            setcaRow["Action"].Value = setCustActionName;
            setcaRow["Type"].Value = CustomActionTypes.SetProperty;
            //copy over the value from the caRow["Action"] to the set value
            setcaRow["Source"].Value = custActionName;
            setcaRow["Target"].Value = setTarget;
            customActionRows.Add(setcaRow);

            customActionTable.AddRows(customActionRows);

            //assign the actions to specific sequences
            var sequenceTable = MsiDatabaseUtils.FindOrInitPredefinedTable("InstallExecuteSequence");
            var sequenceRows = new List<MsiDataRow>();

            // The set-property action is placed at 1501 and the main action at sequence, both
            // under the same condition. When sequence is above 1501, the set-property action is
            // ordered before the main action.
            var sequenceCaRow = sequenceTable.CreateRow();
            sequenceCaRow["Action"].Value = setCustActionName;
			sequenceCaRow["Condition"].Value = condition;
            sequenceCaRow["Sequence"].Value = 1501;
            sequenceRows.Add(sequenceCaRow);
			// UpdateSequences receives each row with its number before AddRows inserts both rows
			// into the table.
			MsiDatabaseUtils.UpdateSequences(sequenceTable, 1501, sequenceCaRow);

			var sequenceSetCaRow = sequenceTable.CreateRow();
            sequenceSetCaRow["Action"].Value = custActionName;
			sequenceSetCaRow["Condition"].Value = condition;
			sequenceSetCaRow["Sequence"].Value = sequence;
            sequenceRows.Add(sequenceSetCaRow);
			MsiDatabaseUtils.UpdateSequences(sequenceTable, sequence, sequenceSetCaRow);

			sequenceTable.AddRows(sequenceRows);
		}
	}
}
