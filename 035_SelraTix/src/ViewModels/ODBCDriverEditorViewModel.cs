/*
 * A view model for the ODBC driver editor. It manages ODBCDriver table rows through the generic
 * base, plus the ODBCAttribute rows tied to the edited driver through their Driver_ column.
 * Setting EditedModel reloads EditedModelAttributes. Each attribute add, edit or remove goes
 * through a modal window or a table call and then rebuilds that list from the table. InsertNew
 * commits the edited model and adds its row, adding the table to the database first if needed,
 * then registers three standard custom actions. Other commands pick files from the MSI, or open
 * the table editor at the ODBCDriver table or at a chosen attribute row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Views;

namespace SelraTix.ViewModels
{
	class ODBCDriverEditorViewModel : GenericSmartUIEditorViewModel<ODBCDriverEditorModel>
	{
		#region properties

		/// <summary>
		/// Mirrors the ODBCAttribute rows whose Driver_ equals the edited driver. It is rebuilt by
		/// RefreshEditedModelAttributes rather than tracking the table itself.
		/// </summary>
		public ObservableList<ODBCAttributeEditorModel> EditedModelAttributes { get; } = new ObservableList<ODBCAttributeEditorModel>();
		/// <summary>
		/// RemoveAttribute deletes this multi-selection, while the single selection below drives
		/// which commands are enabled.
		/// </summary>
		public List<ODBCAttributeEditorModel> SelectedEditedModelAttributes { get; set; } = new List<ODBCAttributeEditorModel>();

		public override ODBCDriverEditorModel EditedModel
		{
			get => base.EditedModel;
			set
			{
				// The base is set first so the refresh reads the new model's Driver.
				base.EditedModel = value;
				RefreshEditedModelAttributes();
			}
		}

		private ODBCAttributeEditorModel selectedEditedModelAttribute;

		public ODBCAttributeEditorModel SelectedEditedModelAttribute
		{
			get => selectedEditedModelAttribute;
			set
			{
				selectedEditedModelAttribute = value;
				OnPropertyChanged(nameof(SelectedEditedModelAttribute));
			}
		}

		#endregion

		#region .ctor

		public ODBCDriverEditorViewModel()
		{
			ShowODBCDriverTableCommand = new CommandDelegate(ShowODBCDriverTable);
			SelectFileCommand = new CommandDelegate(SelectFile);
			SelectSetupFileCommand = new CommandDelegate(SelectSetupFile);
			// Every attribute command needs a selected driver; edit, remove and show also need a
			// selected attribute.
			AddAttributeCommand = new CommandDelegate(AddAttribute, () => SelectedModel?.Driver != null);
			EditAttributeCommand = new CommandDelegate(EditAttribute, () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
			RemoveAttributeCommand = new CommandDelegate(RemoveAttribute, () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
			ShowAttributeRowCommand = new CommandDelegate(ShowAttributeRow, () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
		}

		protected override string GetManagedTableName()
		{
			return "ODBCDriver";
		}

		#endregion

		#region commands

		public System.Windows.Input.ICommand ShowODBCDriverTableCommand { get; private set; }

		public System.Windows.Input.ICommand AddAttributeCommand { get; private set; }

		public System.Windows.Input.ICommand EditAttributeCommand { get; private set; }

		public System.Windows.Input.ICommand RemoveAttributeCommand { get; private set; }

		public System.Windows.Input.ICommand SelectFileCommand { get; private set; }

		public System.Windows.Input.ICommand SelectSetupFileCommand { get; private set; }

		public System.Windows.Input.ICommand ShowAttributeRowCommand { get; private set; }

		#endregion

		protected override void InsertNew()
		{
			// A model that still has errors after CommitChanges is not added, but the custom
			// actions below are registered in either case.
			EditedModel.CommitChanges();
			if (!EditedModel.HasErrors)
			{
				// A table not yet in the database is added first, so the row goes into a table the
				// database holds.
				if (!EditedModel.Row.Table.AddedToDatabase)
					EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);
				EditedModel.Row.Table.AddRow(EditedModel.Row);
			}

			//edge odbc custom actions
			DependencyManager.Find<CustomActionService>().AddStandartAction("InstallODBC", 5400);
			DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveODBC", 2400);
			DependencyManager.Find<CustomActionService>().AddStandartAction("SetODBCFolders", 1100);
		}

		protected override void OpenFlyout()
		{
			base.OpenFlyout();
			// AllComponents is rebuilt on each read, so raising the change here refreshes the
			// component list when the flyout opens.
			OnPropertyChanged(nameof(AllComponents));
		}

		private void ShowODBCDriverTable()
		{
			// Nothing happens when the database has no ODBCDriver table.
			MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("ODBCDriver");
			if (table != null)
			{
				DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
				DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
			}
		}

		protected override string GetLoadingDisplayValue()
		{
			return "Loading ODBC Driver Editor";
		}

		public IEnumerable<string> AllComponents
		{
			get
			{
				// With no database or no Component table the result is null rather than an empty
				// list; otherwise it is the component names in default string order.
				var table = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
				return table?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();
			}
		}

		#region attributes

		public void AddAttribute()
		{
			// A new attribute starts with the selected driver's key as its foreign key.
			var wm = new ODBCAttributeWindowModel()
			{
				ForeignKey = SelectedModel.Driver
			};
			var vm = new ODBCAttributeWindowViewModel(wm);
			WindowManager.CreateWindow<ODBCAttributeWindow>(vm);
			vm.ShowModalWindow();

			if (vm.Confirmed && vm.SelectedModel != null)
			{
				var relatedTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCAttribute");
				var row = relatedTable.CreateRow();
				// The row is built from the dialog's values, so Driver_ comes from the dialog's
				// ForeignKey.
				row["Driver_"].Value = vm.SelectedModel.ForeignKey;
				row["Attribute"].Value = vm.SelectedModel.Attribute;
				row["Value"].Value = vm.SelectedModel.Value;

				relatedTable.AddRow(row);
			}

			// The refresh runs whether or not the dialog was confirmed, then the last entry is
			// selected, or null when the list is empty.
			RefreshEditedModelAttributes();
			SelectedEditedModelAttribute = EditedModelAttributes.LastOrDefault();
		}

		public void EditAttribute()
		{
			var windowModel = new ODBCAttributeWindowModel();
			var vm = new ODBCAttributeWindowViewModel(windowModel);
			// The dialog fields are filled from the selected row's current values.
			windowModel.ForeignKey = SelectedEditedModelAttribute.Row["Driver_"].ValueAsString();
			windowModel.Attribute = SelectedEditedModelAttribute.Row["Attribute"].ValueAsString();
			windowModel.Value = SelectedEditedModelAttribute.Row["Value"].ValueAsString();

			WindowManager.CreateWindow<ODBCAttributeWindow>(vm);
			vm.ShowModalWindow();

			// Only Value and Attribute are written back; Driver_ stays as it was.
			if (vm.Confirmed && vm.SelectedModel != null && SelectedEditedModelAttribute.Row != null)
			{
				SelectedEditedModelAttribute.Row["Value"].Value = vm.SelectedModel.Value;
				SelectedEditedModelAttribute.Row["Attribute"].Value = vm.SelectedModel.Attribute;
				RefreshEditedModelAttributes();
			}
		}

		public void RemoveAttribute()
		{
			// Rows of every selected attribute are deleted through the table of the single
			// selected attribute.
			SelectedEditedModelAttribute.Row.Table.DeleteRows(SelectedEditedModelAttributes.Select(x => x.Row).ToList());
			RefreshEditedModelAttributes();
		}

		/// <summary>
		/// With a model set but no ODBCAttribute table, or an empty one, the list is cleared.
		/// </summary>
		private void RefreshEditedModelAttributes()
		{
			if (EditedModel != null)
			{
				var msiDataTable = MsiDatabaseManager.GetDatabase().FindTable("ODBCAttribute");

				if (msiDataTable.IsNotEmpty())
				{
					var rows = msiDataTable.FindRows().Where("Driver_", EditedModel.Driver).GetResultList();

					if (rows.IsNotEmpty())
					{
						var odbcAttributes = rows.Select(x => new ODBCAttributeEditorModel(x));
						// Reset replaces the list content with the matching rows in one call.
						EditedModelAttributes.Reset(odbcAttributes);

						return;
					}
				}

				EditedModelAttributes.Clear();
			}
			else
			{
				EditedModelAttributes.Clear();
			}
		}

		#endregion

		private void SelectFile()
		{
			var vm = new SelectFileFromMsiViewModel();
			WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm);
			vm.ShowModalWindow();
			if (vm.Confirmed && vm.SelectedFile != null)
			{
				EditedModel.SetFileTarget(vm.SelectedFile);
			}
		}

		private void SelectSetupFile()
		{
			var vm = new SelectFileFromMsiViewModel();
			WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm);
			vm.ShowModalWindow();
			if (vm.Confirmed && vm.SelectedFile != null)
			{
				EditedModel.SetSetupFileTarget(vm.SelectedFile);
			}
		}

		private void ShowAttributeRow()
		{
			if (SelectedModel != null && SelectedModel.Row != null && SelectedModel.Row.Table != null)
			{
				if (SelectedModel?.Driver != null && SelectedEditedModelAttribute != null)
				{
					// The row is found again by its primary key, then the flyout is closed and the
					// table editor opens with that table and row selected.
					var attributeRow = SelectedEditedModelAttribute.Row.Table.FindRows().Where(SelectedEditedModelAttribute.Row.PrimaryKey).GetSingleResult();

					var tableName = SelectedEditedModelAttribute.Row.Table.TableName;
					if (IsFlyoutOpened)
						IsFlyoutOpened = false;

					DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
					DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(tableName);
					DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(attributeRow.PrimaryKey);
				}
			}
		}
	}
}
