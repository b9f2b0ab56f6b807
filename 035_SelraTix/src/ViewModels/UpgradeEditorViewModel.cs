/*
 * Edits rows of the MSI Upgrade table and keeps the related database entries in step with them.
 * Inserting a row also adds its ActionProperty to the SecureCustomProperties list in the Property
 * table and registers the FindRelatedProducts and RemoveExistingProducts actions. Removing rows
 * takes each ActionProperty back out of that list, and deletes the list row once it is empty.
 * DefaultValues pre-fills a new row from the ProductVersion and UpgradeCode properties and picks
 * an ActionProperty name that no existing row uses. The static Rgx is shared by both list edits to
 * collapse runs of semicolons.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;

namespace SelraTix.ViewModels
{
    public class UpgradeEditorViewModel : GenericSmartUIEditorViewModel<UpgradeEditorModel>
    {
        public UpgradeEditorViewModel()
        {
            // Remove is enabled only while a model is selected.
            RemoveSelectedCommand = new CommandDelegate(RemoveSelected, () => SelectedModel != null);
            ShowUpgradeTableCommand = new CommandDelegate(ShowUpgradeTable);
            DefaultValuesCommand = new CommandDelegate(DefaultValues);
        }

        public ICommand ShowUpgradeTableCommand { get; private set; }
        public ICommand DefaultValuesCommand { get; private set; }

        private void DefaultValues()
        {
            EditedModel.UpgradeCode = MsiDatabaseUtils.GetProperty("UpgradeCode");
            EditedModel.VersionMax = MsiDatabaseUtils.GetProperty("ProductVersion");

            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
            string value = "UPGRADEPROPERTY";
            if (table == null)
            {
                this.EditedModel.ActionProperty = value;
                return;
            }
            // The loop tries names in order until one is unused. Suppose rows use UPGRADEPROPERTY
            // and UPGRADEPROPERTY1. The first check hits, so the name becomes UPGRADEPROPERTY1;
            // that also hits, so it becomes UPGRADEPROPERTY2, which is free. The comparison is
            // case-sensitive.
            int suffix = 1;
            this.EditedModel.ActionProperty = value;
            while (table.Rows.Where(x => x["ActionProperty"].ValueAsString().Equals(value)).Count() > 0)
            {
                value = "UPGRADEPROPERTY" + suffix.ToString();
                this.EditedModel.ActionProperty = value;
                suffix++;
            }
        }

        protected override void InsertNew()
        {
            // An empty Attributes value is stored as 0 before the row is added.
            if (EditedModel.Attributes.IsEmpty())
            {
                EditedModel.Attributes = 0;
            }

            // The ActionProperty value is captured as a string before the row is inserted, for the
            // SecureCustomProperties update below.
            var ActionPropertyValue = EditedModel.ActionProperty.SafeToString();

            var upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
            if (upgradeTable == null)
            {
                // With no Upgrade table yet, the edited row's own table is added to the database
                // and then looked up again by name, so the row is added through the database's
                // copy.
                MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
                upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
            }
            upgradeTable.AddRow(EditedModel.Row);
            SetSecureCustomPropertiesProperty(ActionPropertyValue);
            // The standard actions are registered with the values 1499 and 300.
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveExistingProducts", 1499);
            DependencyManager.Find<CustomActionService>().AddStandartAction("FindRelatedProducts", 300);
        }
        private void SetSecureCustomPropertiesProperty(String ActionPropertyValue)
        {
            //Set the proper value of the Property SecureCustomProperties

            //Get the Property table. If it does not exist, then create.
            var dbTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Property");

            //Find if the Property table has SecureCustomProperties row
            var row = dbTable.FindRows().Where("Property", "SecureCustomProperties").GetSingleResult();

            // This Regex are used to evaluate if the Row SecureCustomProperties contains the row that we do not need to search
            Regex actionPropertyRegex = new Regex(@"" + ActionPropertyValue + @";+|;+" + ActionPropertyValue + @";+|^" + ActionPropertyValue + @"$|;" + ActionPropertyValue + "$|^" + ActionPropertyValue + @";");

            // A new SecureCustomProperties row starts with only this ActionProperty as its value.
            if (row == null)
            {
                //if the property does not exist yet then create a new and add 
                var myNewRow = dbTable.CreateRow();
                myNewRow["Property"].Value = "SecureCustomProperties";
                myNewRow["Value"].Value = ActionPropertyValue;
                dbTable.AddRow(myNewRow);
            }
            else
            {
                //else update the row by adding the ActionPropertyValue
                if (!actionPropertyRegex.Match(row["Value"].ValueAsString()).Success)
                {
                    // The new name is appended after a separator. A null or empty existing value
                    // gives ";NAME", which the steps below reduce to "NAME".
                    string newValue = row["Value"].Value?.ToString() + ";" + ActionPropertyValue;

                    //this regex search for repeated ocorrencies of ';' and replace by ';'
                    //ex.:;Var1;;Var2;Var3;; to ;Var1;Var2;Var3; 
                    newValue = Rgx.Replace(newValue, @";");

                    //this part verify if the returned value has the ';' char in the first index and remove it
                    // ex: ;Var1;Var2;Var3; to Var1;Var2;Var3
                    if (newValue.Substring(0, 1) == ";")
                    {
                        newValue = newValue.Substring(1, newValue.Length - 1);
                    }

                    row["Value"].Value = newValue;
                }
            }
        }
        /// <summary>
        /// The selection is copied with ToList before rows are deleted. For each model, its
        /// ActionProperty is removed from SecureCustomProperties first, and then the model's own
        /// Upgrade row is deleted whether or not the list contained the name.
        /// </summary>
        protected void RemoveSelected()
        {
            OnDemandManagerSelection(() =>
            {
                foreach (var model in SelectedModels.ToList())
                {
                    var ActionPropertyValue = model.Row["ActionProperty"].ValueAsString();
                    var property = MsiDatabaseUtils.FindOrInitPredefinedTable("Property");
                    var row = property.FindRows().Where("Property", "SecureCustomProperties").GetSingleResult();

                    if (row != null && row["Value"].ValueAsString().Contains(ActionPropertyValue))
                    {
                        //if the row contains ActionPropertyValue, remove.
                        var updatedArray = string.Empty;
                        // The list is rebuilt without exact matches. For example, removing B from
                        // "A;B;C" gives ";A;C", which the border checks below turn into "A;C".
                        foreach (var item in row["Value"].ValueAsString().Split(';'))
                        {
                            if (item != ActionPropertyValue)
                            {
                                updatedArray = updatedArray + ";" + item;
                            }
                        }

                        updatedArray = Rgx.Replace(updatedArray, @";");

                        // If nothing is left, as when "B" was the only entry, the whole
                        // SecureCustomProperties row is deleted instead of being left empty.
                        if (updatedArray.IsNotEmpty())
                        {
                            if (updatedArray.EndsWith(";"))
                            {
                                updatedArray = updatedArray.RemoveLast();
                            }
                            if (updatedArray.StartsWith(";"))
                            {
                                updatedArray = updatedArray.RemoveFirst();
                            }
                            row["Value"].Value = updatedArray;
                        }
                        else
                        {
                            row.Table.DeleteRow(row);
                        }
                    }
                    model.Row.Table.DeleteRow(model.Row);
                }
            });
        }
        /// <summary>
        /// Returns the table name this editor manages; every lookup in this class uses the same
        /// name.
        /// </summary>
        protected override string GetManagedTableName()
        {
            return "Upgrade";
        }

        private void ShowUpgradeTable()
        {
            var upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
            // Nothing happens when the database has no Upgrade table. Otherwise the table editor
            // is shown first, and then the Upgrade table is selected in it.
            if (upgradeTable != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(upgradeTable.TableName);
            }
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Upgrade Editor";
        }
        /// <summary>
        /// Matches one or more semicolons in a row, so each run is replaced by a single separator.
        /// </summary>
        static readonly Regex Rgx = new Regex(";+");
    }
}
