/*
 * Chooses and opens the editor for one MSI table cell, trying the cases in a fixed order. A
 * CustomAction Target cell, or a Binary Data cell linked to a script-type custom action, opens a
 * modal script editor whose confirmed text is written back to the cell. Otherwise, plain value
 * lookups lead to a select-item editor and a single attribute lookup leads to the attribute
 * editor. After that come the foreign-key, GUID, stream and plain text editors. Each Show method
 * creates a new editing control, sets its DataContext to the view model and shows it over the
 * cell.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Logging;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.WPF.Commons;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace SelraTix.Views
{
    public class DataGridCellEditingControlManager
    {
        /// <summary>
        /// These values are compared with the attribute found for a CustomAction Type. The target
        /// pair sends the cell to ShowCATargetCEC and the file pair to ShowBinarySourceCEC, and
        /// CreateScriptEditorViewModel maps each pair to a language.
        /// </summary>
        private const int VBScriptTargetType = 38;
        private const int JScriptTargetType = 37;
        private const int VBScriptFileType = 6;
        private const int JScriptFileType = 5;

        public void ShowMsiDataObjectCEC(DataGridCell cell, MsiDataObject dataObject, string inputText = null)
        {
            try
            {
                #region CustomAction Data

                // The Type check must be numeric before ToNullableInt is used, so that only
                // numeric Types are looked up in the "Group1" attribute group.
                if ("CustomAction".Equals(dataObject.Row.Table.TableName) &&
                    "Target".Equals(dataObject.Column.ColumnName) &&
                    dataObject.Table.HasColumn("Type") &&
                    dataObject.Row["Type"].ValueAsString().IsNumeric())
                {
                    AttributeValue attrValue = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue("Group1", dataObject.Row["Type"].Value.ToNullableInt(), "CustomAction", "Type");
                    // If no attribute matches, attrValue is null, both comparisons are false, and
                    // the cell goes on to the generic editors.
                    if (attrValue?.Value == VBScriptTargetType || attrValue?.Value == JScriptTargetType)
                    {
                        ShowCATargetCEC(cell, dataObject, attrValue.Value);
                        return;
                    }
                }

                #endregion

                #region Binary Data

                // A Binary Data cell is edited as script text when a CustomAction row with Source
                // equal to this row's Name has a script file Type.
                if ("Binary".Equals(dataObject.Row.Table.TableName) &&
                    "Data".Equals(dataObject.Column.ColumnName) &&
                    dataObject.Table.HasColumn("Name"))
                {
                    string binaryName = dataObject.Row["Name"].ValueAsString();
                    MsiDataTable caTable = MsiDatabaseManager.GetDatabase().FindTable("CustomAction");
                    if (caTable?.HasColumn("Type") == true)
                    {
                        // Rows are tried in result order. The first row with a numeric Type whose
                        // attribute matches a file constant decides the language. Rows with an
                        // empty or non-numeric Type are skipped.
                        var rows = caTable.FindRows().Where("Source", binaryName).GetResultList();
                        foreach (var row in rows)
                        {
                            if (row != null && row["Type"].ValueAsString().IsNotEmpty() && row["Type"].ValueAsString().IsNumeric())
                            {
                                AttributeValue attrValue = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue("Group1", row["Type"].Value.ToNullableInt(), "CustomAction", "Type");
                                if (attrValue?.Value == VBScriptFileType || attrValue?.Value == JScriptFileType)
                                {
                                    ShowBinarySourceCEC(cell, dataObject, attrValue.Value);
                                    return;
                                }
                            }
                        }
                    }
                }

                #endregion

                // Attribute lookups are removed from the cell lookups, so a column with only
                // attribute lookups gives an empty sequence here and goes on to the attribute
                // check below.
                var valueLookups = DependencyManager.Find<CellValueLookupConfig>().GetCellValueLookups(dataObject.Column.Table.TableName, dataObject.Column.ColumnName)
                    .Except(DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups(dataObject.Column.Table.TableName, dataObject.Column.ColumnName))
                    .OrderBy(x => x.Order);

                PredefinedTable predefinedTable = PredefinedTableConfig.Default.GetPredefinedTable(dataObject.Column.Table.TableName);
                PredefinedColumn predefinedColumn = predefinedTable?.GetPredefinedColumn(dataObject.Column.ColumnName);

                // order is important!
                if (valueLookups.Count() > 0)
                {
                    // Lookups take priority over every other editor. The caller's input text is
                    // passed on so that typed characters start the edit.
                    SelectItemCECViewModel viewModel = new SelectItemCECViewModel(dataObject, valueLookups);
                    ShowSelectItemCEC(cell, viewModel, inputText);
                    return;
                }

                var attributeValueLookups = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups(dataObject.Column.Table.TableName, dataObject.Column.ColumnName)
                   .OrderBy(x => x.Order);
                // Only exactly one attribute lookup gives the attribute editor. Zero lookups, or
                // two or more, go on to the foreign-key check.
                if (attributeValueLookups.Count() == 1)
                {
                    AttributeDataGridCECViewModel viewModel = new AttributeDataGridCECViewModel(dataObject, attributeValueLookups.First());
                    ShowAttributeCEC(cell, viewModel, inputText);
                    return;
                }

                // The column counts as a foreign key if any key on its table has a pair naming
                // this table and column. SingleOrDefault throws when one key holds two such pairs,
                // and the catch block below then handles it.
                if (dataObject.Column.Table.ForeignKeys.Where(x => x.ForeignKeyPairs.SingleOrDefault(y => y.Column.Table.TableName.Equals(dataObject.Column.Table.TableName) && y.Column.ColumnName.Equals(dataObject.Column.ColumnName)) != null).Count() > 0)
                {
                    SelectItemCECViewModel viewModel = new SelectItemCECViewModel(dataObject);
                    ShowSelectItemCEC(cell, viewModel);
                }
                else if (predefinedTable != null && predefinedColumn != null && predefinedColumn.IsGUID)
                {
                    // The GUID editor needs a predefined column flagged IsGUID. Tables without a
                    // predefined entry never reach it.
                    GuidDataGridCECViewModel viewModel = new GuidDataGridCECViewModel(dataObject);
                    ShowGuidCEC(cell, viewModel, inputText);
                }
                else if (dataObject.Column.DataType == typeof(Stream))
                {
                    // Stream columns get an editor driven by an async view model, and no input
                    // text is passed to it.
                    StreamDataGridCECViewModel viewModel = new StreamDataGridCECViewModel(dataObject);
                    ShowStreamCEC(cell, viewModel);
                }
                else
                {
                    DefaultMsiDataObjectCECViewModel viewModel = new DefaultMsiDataObjectCECViewModel(dataObject);
                    ShowDefaultCEC(cell, viewModel, inputText);
                }
            }
            catch (System.Exception ex)
            {
                // The text editor is tried again only for tables with no Stream column at all. For
                // a table with any Stream column, nothing opens after the warning.
                Logger.Warn("Opening cell editing element failed: ", ex);

                // fail safe - when an exception occurred, try to show the generic
                if (!dataObject.Table.Columns.Any(x => x.DataType == typeof(Stream)))
                {
                    DefaultMsiDataObjectCECViewModel viewModel = new DefaultMsiDataObjectCECViewModel(dataObject);
                    ShowDefaultCEC(cell, viewModel, inputText);
                    return;
                }
            }
        }


        /// <summary>
        /// Opens a modal script editor on the cell's string value and writes the text back only
        /// when the dialog is confirmed. Closing the window in any way cancels the edit of the grid
        /// that holds the cell, so the cell leaves edit mode.
        /// </summary>
        public static void ShowCATargetCEC(DataGridCell cell, MsiDataObject dataObject, int caType)
        {
            ScriptEditorViewModel viewModel = CreateScriptEditorViewModel(caType);
            WindowManager.CreateWindow<ScriptEditorWindow>(viewModel);
            WindowManager.GetWindow<ScriptEditorWindow>().Closed += (object o, System.EventArgs e) =>
            {
                DataGrid grid = cell.FindAncestor<DataGrid>();
                grid.CancelEdit();
            };
            viewModel.Text = dataObject.ValueAsString();

            viewModel.ShowModalWindow();
            if (viewModel.IsConfirmed)
            {
                dataObject.Value = viewModel.Text;
            }
        }

        /// <summary>
        /// Works like ShowCATargetCEC but for a stream value. The stream is read into text for
        /// editing and, on confirm, replaced with a new stream that holds the edited text.
        /// </summary>
        public static void ShowBinarySourceCEC(DataGridCell cell, MsiDataObject dataObject, int caType)
        {
            ScriptEditorViewModel viewModel = CreateScriptEditorViewModel(caType);
            WindowManager.CreateWindow<ScriptEditorWindow>(viewModel);
            WindowManager.GetWindow<ScriptEditorWindow>().Closed += (object o, System.EventArgs e) =>
            {
                DataGrid grid = cell.FindAncestor<DataGrid>();
                grid.CancelEdit();
            };

            Stream input = (Stream)dataObject.Value;
            if (input != null)
            {
                // Disposing the StreamReader also closes the stream taken from dataObject.Value.
                using (StreamReader sr = new StreamReader(input))
                {
                    viewModel.Text = sr.ReadToEnd();
                }
            }
            else
            {
                // A null stream is edited as empty text.
                viewModel.Text = string.Empty;
            }

            viewModel.ShowModalWindow();
            if (viewModel.IsConfirmed)
            {
                // The value's setter copies the stream, so the writer may dispose its MemoryStream
                // when the using block ends.
                using (var writer = new StreamWriter(new MemoryStream()))
                {
                    writer.Write(viewModel.Text);
                    writer.Flush();
                    // The position is rewound so that whoever reads the assigned stream starts at
                    // the text rather than at its end.
                    writer.BaseStream.Position = 0;
                    dataObject.Value = writer.BaseStream;
                }
            }
        }

        /// <summary>
        /// Any caType other than the four constants leaves the language unset, though both
        /// languages are still offered.
        /// </summary>
        private static ScriptEditorViewModel CreateScriptEditorViewModel(int caType)
        {
            ScriptEditorViewModel viewModel = new ScriptEditorViewModel();
            if (caType == VBScriptTargetType || caType == VBScriptFileType)
            {
                viewModel.SetLanguage("VBScript");
            }
            else if (caType == JScriptTargetType || caType == JScriptFileType)
            {
                viewModel.SetLanguage("JavaScript");
            }
            viewModel.SetSupportedLanguages(new string[] { "VBScript", "JavaScript" });
            return viewModel;
        }

        /// <summary>
        /// The input text goes to Show so that a key press that opened the editor can fill the text
        /// box.
        /// </summary>
        public void ShowDefaultCEC(DataGridCell cell, IDataGridCECViewModel viewModel, string inputText = null)
        {
            var cec = new TextBoxDataGridCellEditingControl();
            cec.DataContext = viewModel;

            cec.Show(cell, inputText);
        }

        public void ShowComboBoxCEC(DataGridCell cell, IDataGridCECViewModel viewModel, string inputText = null)
        {
            var cec = new ComboBoxDataGridCellEditingControl();
            cec.DataContext = viewModel;

            cec.Show(cell);
        }

        public void ShowStreamCEC(DataGridCell cell, IAsyncDataGridCECViewModel viewModel)
        {
            var cec = new StreamDataGridCellEditingControl();
            cec.DataContext = viewModel;

            cec.Show(cell);
        }

        public void ShowGuidCEC(DataGridCell cell, IDataGridCECViewModel viewModel, string inputText = null)
        {
            var cec = new GuidDataGridCellEditingControl();
            cec.DataContext = viewModel;

            cec.Show(cell, inputText);
        }

        /// <summary>
        /// Returns the control so that a caller can keep working with the open editor.
        /// </summary>
        public SelectItemDataGridCellEditingControl ShowSelectItemCEC(Control cell, IDataGridCECViewModel viewModel, string inputText = null)
        {
            var cec = new SelectItemDataGridCellEditingControl();
            cec.DataContext = viewModel;

            cec.Show(cell, inputText);

            return cec;
        }

        /// <summary>
        /// Builds one checkable menu item for each value in every group, in group order. Each item
        /// is bound to its value's DisplayValue and IsChecked, so ticking a menu entry sets
        /// IsChecked on that value. A separator follows each value flagged AddSeperatorAfter.
        /// </summary>
        public AttributeDataGridCellEditingControl ShowAttributeCEC(Control cell, AttributeDataGridCECViewModel viewModel, string inputText = null)
        {
            var cec = new AttributeDataGridCellEditingControl();

            foreach (var value in viewModel.Groups.SelectMany(x => x.Values))
            {
                var menuItem = new MenuItem();
                menuItem.IsCheckable = true;
                menuItem.DataContext = value;
                menuItem.SetBinding(MenuItem.HeaderProperty, "DisplayValue");
                menuItem.SetBinding(MenuItem.IsCheckedProperty, "IsChecked");
                cec.AttributeMenu.Items.Add(menuItem);

                if (value.AddSeperatorAfter)
                {
                    Separator separator = new Separator();
                    separator.Margin = new System.Windows.Thickness(0);
                    cec.AttributeMenu.Items.Add(separator);
                }
            }

            // The menu items keep their own DataContext, so setting the control's DataContext here
            // does not change their bindings.
            cec.DataContext = viewModel;

            cec.Show(cell, inputText);

            return cec;
        }

    }
}
