/*
 * Backs the editor for the MSI ODBCDataSource table and the ODBCSourceAttribute rows tied to each
 * data source. It also imports data sources already defined on this machine. Opening the import
 * flyout reads the 64-bit and 32-bit local-machine registry views into SystemODBC and the
 * current-user hive into UserODBC. ImportODBC then turns the chosen entry into Component,
 * ODBCDataSource and ODBCSourceAttribute rows. Setting EditedModel rebuilds EditedModelAttributes
 * from the attribute table, and every attribute add, edit or removal rebuilds it again so the list
 * mirrors the table. Closing the import flyout empties both import lists, because opening it only
 * appends to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.ViewModels;
using SelraTix.Utils;

namespace SelraTix.UI.ODBC
{
	/// <summary>
	/// Table-bound editor whose listing, selection and editing flyout come from the generic base;
	/// this class adds attribute handling, registry import and the standard ODBC custom actions.
	/// </summary>
	class ODBCDataSourceEditorViewModel : GenericSmartUIEditorViewModel<ODBCDataSourceEditorModel>
	{
		/// <summary>
		/// Attribute rows of the currently edited data source, rebuilt by
		/// RefreshEditedModelAttributes rather than edited item by item.
		/// </summary>
		private ObservableList<ODBCSourceAttributeModel> _editedModelAttributes;
		private bool _isODBCDataSourceImportFlyoutOpened;
		private ODBCSourceAttributeModel _selectedEditedModelAttribute;
		private ODBCDataSourceImportModel _selectedSystemODBC;
		private ODBCDataSourceImportModel _selectedUserODBC;
		private int _selectedTabIndex;

		public ODBCDataSourceEditorViewModel()
		{
			this.EditedModelAttributes = new ObservableList<ODBCSourceAttributeModel>();
			this.SystemODBC = new ObservableList<ODBCDataSourceImportModel>();
			this.UserODBC = new ObservableList<ODBCDataSourceImportModel>();
			this.SelectedEditedModelAttributes = new List<ODBCSourceAttributeModel>();
			this.ShowODBCDataSourceTableCommand = new CommandDelegate(this.ShowODBCDataSourceTable);
			// Adding an attribute needs a foreign key that already exists in the table, so it is
			// disabled for an unsaved row; with no selection the null-coalescing yields false.
			this.AddAttributeCommand = new CommandDelegate(this.AddAttribute, () => this.SelectedModel?.Row.AddedToTable ?? false);
			this.EditAttributeCommand = new CommandDelegate(this.EditAttribute, () => this.SelectedEditedModelAttribute != null);
			this.RemoveAttributeCommand = new CommandDelegate(this.RemoveAttribute, () => this.SelectedEditedModelAttribute != null);
			this.ShowAttributeRowCommand = new CommandDelegate(this.ShowAttributeRow, () => this.SelectedEditedModelAttribute != null);
			this.OpenODBCDataSourceImportFlyoutCommand = new CommandDelegate(this.OpenODBCDataSourceImportFlyout);
			this.CloseODBCDataSourceImportFlyoutCommand = new CommandDelegate(this.CloseODBCDataSourceImportFlyout);
			// ImportODBC prefers the system selection, so the tab setter keeps only one of the two
			// selections set.
			this.ImportODBCCommand = new AsyncCommandDelegate(this.ImportODBC, () => this.SelectedSystemODBC != null || this.SelectedUserODBC != null);
			this.RemoveSelectedCommand = new AsyncCommandDelegate(this.RemoveSelectedAsync, () => this.SelectedModel != null);
		}

		public ICommand ShowODBCDataSourceTableCommand { get; private set; }
		public ICommand AddAttributeCommand { get; private set; }
		public ICommand EditAttributeCommand { get; private set; }
		public ICommand RemoveAttributeCommand { get; private set; }
		public ICommand ShowAttributeRowCommand { get; private set; }
		public ICommand OpenODBCDataSourceImportFlyoutCommand { get; private set; }
		public ICommand CloseODBCDataSourceImportFlyoutCommand { get; private set; }
		public ICommand ImportODBCCommand { get; private set; }

		public bool IsODBCDataSourceImportFlyoutOpened
		{
			get
			{
				return _isODBCDataSourceImportFlyoutOpened;
			}
			set
			{
				// OpenODBCDataSourceImportFlyout appends to both lists without clearing them, so
				// clearing on close stops a second opening from listing every source twice.
				this.SetProperty(ref _isODBCDataSourceImportFlyoutOpened, value);
				if(!value)
				{
					SystemODBC.Clear();
					UserODBC.Clear();
				}
			}
		}

		public int SelectedTabIndex
		{
			get
			{
				return _selectedTabIndex;
			}
			set
			{
				// Index 0 is the system tab and 1 the user tab; switching clears the other tab's
				// selection and preselects the first entry if there is one, while any other index
				// leaves both selections untouched.
				this.SetProperty(ref _selectedTabIndex, value);
				if(value==0)
				{
					SelectedUserODBC = null;
					if(SystemODBC.IsNotEmpty())
						SelectedSystemODBC = SystemODBC.First();
				}
				else if(value==1)
				{
					SelectedSystemODBC = null;
					if(UserODBC.IsNotEmpty())
						SelectedUserODBC = UserODBC.First();
				}
			}
		}

		public ODBCDataSourceImportModel SelectedSystemODBC
		{
			get { return _selectedSystemODBC; }
			set
			{
				_selectedSystemODBC = value;
				OnPropertyChanged("SelectedSystemODBC");
			}
		}

		public ODBCDataSourceImportModel SelectedUserODBC
		{
			get { return _selectedUserODBC; }
			set
			{
				_selectedUserODBC = value;
				OnPropertyChanged("SelectedUserODBC");
			}
		}

		public ObservableList<ODBCDataSourceImportModel> SystemODBC { get; }
		public ObservableList<ODBCDataSourceImportModel> UserODBC { get; }
		/// <summary>
		/// RemoveAttribute deletes every row in this multi-selection list, not only
		/// SelectedEditedModelAttribute.
		/// </summary>
		public List<ODBCSourceAttributeModel> SelectedEditedModelAttributes { get; }

		public ODBCSourceAttributeModel SelectedEditedModelAttribute
		{
			get { return _selectedEditedModelAttribute; }
			set
			{
				_selectedEditedModelAttribute = value;
				OnPropertyChanged("SelectedEditedModelAttribute");
			}
		}

		public ObservableList<ODBCSourceAttributeModel> EditedModelAttributes
		{
			get { return _editedModelAttributes; }
			private set
			{
				_editedModelAttributes = value;
			}
		}

		public override ODBCDataSourceEditorModel EditedModel
		{
			get
			{
				return base.EditedModel;
			}
			set
			{
				// The base is assigned first so that RefreshEditedModelAttributes reads the new
				// model's DataSource key.
				base.EditedModel = value;
				this.RefreshEditedModelAttributes();
			}
		}

		/// <summary>
		/// Fixed text; UpdateProFields raises change notification for it when a license is
		/// activated.
		/// </summary>
		public string ImportODBCText => "IMPORT";

		public override bool IsViewSelected
		{
			get
			{
				return base.IsViewSelected;
			}
			set
			{
				// Both lists query the database on every read, so raising change notification each
				// time the view is shown picks up components and drivers added elsewhere in the
				// meantime.
				if(value)
				{
					OnPropertyChanged("AllComponents");
					OnPropertyChanged("AllODBCDrivers");
				}
				base.IsViewSelected = value;
			}
		}

		public IEnumerable<string> AllComponents
		{
			get
			{
				// Yields null when there is no open database or no Component table; otherwise it
				// returns every component key sorted ordinally by default string order.
				var componentTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
				
				return componentTable?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();
			}
		}

		public List<string> AllODBCDrivers
		{
			get
			{
				var database = MsiDatabaseManager.GetDatabase();
				var odbcDriverTable = database?.FindTable("ODBCDriver");

				// Null when the ODBCDriver table is absent; empty descriptions are dropped and
				// duplicates removed, but the order follows the table rows.
				return odbcDriverTable?.Rows
					.Select(row => row["Description"].ValueAsString())
					.Where(val => val.IsNotEmpty())
					.Distinct()
					.ToList();
			}
		}

		protected override string GetManagedTableName()
		{
			return "ODBCDataSource";
		}

		protected override void InsertNew()
		{
			// The row is inserted only if committing produced no validation errors; a table that
			// exists only in memory is attached to the database first so that AddRow lands in a
			// persisted table.
			EditedModel.CommitChanges();
			if(!EditedModel.HasErrors)
			{
				if(!EditedModel.Row.Table.AddedToDatabase)
					EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);
				EditedModel.Row.Table.AddRow(EditedModel.Row, null);
			}
			// The same three standard actions, with the same numbers, are registered after every
			// ODBC import as well.
			DependencyManager.Find<CustomActionService>().AddStandartAction("InstallODBC", 5400, null);
			DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveODBC", 2400, null);
			DependencyManager.Find<CustomActionService>().AddStandartAction("SetODBCFolders", 1100, null);
		}

		protected override void BeforeCloseFlyout()
		{
			base.BeforeCloseFlyout();
			this.IsODBCDataSourceImportFlyoutOpened = false;
		}

		protected override string GetLoadingDisplayValue()
		{
			return "Loading ODBC Data Source Editor";
		}

		protected override async System.Threading.Tasks.Task RemoveSelectedAsync()
		{
			// After the cascade delete, component key paths are re-evaluated for the deleted rows,
			// since a component may have used a removed data source as its key path.
			CascadeActionCallbacks callbacks = new CascadeActionCallbacks()
			{
				CompletedAfterEvent = (worker, deletedRows) =>
				{
					worker.SetMessage("Updating component key paths...");
					ComponentUtils.EvaluateKeyPathOrCleanup(deletedRows);
				}
			};

			List<MsiDataRow> rows;
			// With no multi-selection the single selected row is used. In both branches rows that
			// were never added to the table are filtered out, so an unsaved selection deletes
			// nothing.
			if(this.SelectedModel != null && this.SelectedModels.IsEmpty())
			{
				rows = this.SelectedModel.Row.AddedToTable ? SelraTix.Commons.CollectionExtensions.ToSingletonList(this.SelectedModel.Row) : new List<MsiDataRow>();
			}
			else
			{
				rows = this.SelectedModels.Select(model => model.Row).Where(row => row.AddedToTable).ToList();
			}
			await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rows, callbacks, true);
		}

		private async System.Threading.Tasks.Task ImportODBC()
		{
			// Import is a licensed feature; without it the user only sees the upgrade window.
			if(ProLicenseFeatureController.IsProLicense)
			{
				var dataSourceTable = MsiDatabaseUtils.FindOrInitPredefinedTable(GetManagedTableName());
				var odbcSourceAttributeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCSourceAttribute");
				var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
			
				ODBCDataSourceImportModel importModel = new ODBCDataSourceImportModel();
				// Registration is written to the data source row: 0 when the entry comes from the
				// system list and 1 when it comes from the user list.
				int registration = 0;
				if(SelectedSystemODBC != null)
				{
					importModel = SelectedSystemODBC;
				}
				else if(SelectedUserODBC != null)
				{
					importModel = SelectedUserODBC;
					registration = 1;
				}
			
				if(importModel.IsNotEmpty())
				{
					// Both keys are derived from the registry data source name, with different
					// suffixes, and made unique within their own tables.
					string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", importModel.DataSource, "_C");
					string dataSourceKey = MsiDatabaseUtils.GenerateUniqueKey(dataSourceTable, "DataSource", importModel.DataSource, "_ODBC");

					MsiDataRow row;

					// A component with the generated key is reused if present. Otherwise a new one
					// is created, flagged as an ODBC data source (plus the 64-bit flag for entries
					// read from the 64-bit view), with the new data source key as its key path.
					var foundComponent = MsiDatabaseManager.GetDatabase().FindTable("Component")?.FindRows().Where("Component", componentKey).GetSingleResult();
					if(foundComponent == null)
					{
						MsiDataRow componentRow = MsiDatabaseUtils.InsertNewComponent(componentKey, 0, null);
						if(importModel.Is64Bit)
						{
							componentRow[ "Attributes" ].Value = (int)(MsiComponentAttributes.ODBCDataSource | MsiComponentAttributes.Is64Bit);
						}
						else
						{
							componentRow[ "Attributes" ].Value = (int)MsiComponentAttributes.ODBCDataSource;
						}
						componentRow[ "KeyPath" ].Value = dataSourceKey;
					}
				
					// The data source row points at the component and records the registry name as
					// its description and the driver name as its driver description.
					row = dataSourceTable.CreateRow();
					row[ "DataSource" ].Value = dataSourceKey;
					row[ "Component_" ].Value = componentKey;
					row[ "Description" ].Value = importModel.DataSource;
					row[ "DriverDescription" ].Value = importModel.Driver;
					row[ "Registration" ].Value = registration;
					dataSourceTable.AddRow(row);
				
					// Each registry value kept during the flyout read becomes one attribute row
					// keyed by the new data source key.
					foreach(var attributeImport in importModel.Attributes)
					{
						MsiDataRow attributeRow = odbcSourceAttributeTable.CreateRow();
						attributeRow[ "DataSource_" ].Value = dataSourceKey;
						attributeRow[ "Attribute" ].Value = attributeImport.Attribute;
						attributeRow[ "Value" ].Value = attributeImport.Value;
						odbcSourceAttributeTable.AddRow(attributeRow);
					}
				
					// Closing the flyout empties both import lists; the newly added row is then
					// selected on the assumption that it appears last in Models.
					this.IsODBCDataSourceImportFlyoutOpened = false;
					this.SelectedModel = this.Models.Last();
					DependencyManager.Find<CustomActionService>().AddStandartAction("InstallODBC", 5400, null);
					DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveODBC", 2400, null);
					DependencyManager.Find<CustomActionService>().AddStandartAction("SetODBCFolders", 1100, null);
				}
			}
			else
			{
				await ProLicenseFeatureController.ShowProRequiredWindow();
			}
		}

		private void OpenODBCDataSourceImportFlyout()
		{
			// The 64-bit view is read explicitly so that the result does not depend on whether
			// this process runs as 32-bit or 64-bit.
			var localRegistryKey64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			RegistryKey systemODBCSourceRegistryKey = localRegistryKey64.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
			if(systemODBCSourceRegistryKey.IsNotEmpty())
			{
				foreach(var odbcSource in systemODBCSourceRegistryKey.GetValueNames())
				{
					var importModel = new ODBCDataSourceImportModel();
					importModel.DataSource = odbcSource;
					// The list key holds one value per data source: the value name is the source
					// name and its data is the driver name.
					importModel.Driver = systemODBCSourceRegistryKey.GetValue(odbcSource).SafeToString();
					importModel.Is64Bit = true;

					// A source whose own key cannot be opened is not added to the list at all.
					RegistryKey odbcSourceRegistryKeys = localRegistryKey64.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + odbcSource);
					if(odbcSourceRegistryKeys.IsNotEmpty())
					{
						foreach(var valueName in odbcSourceRegistryKeys.GetValueNames())
						{
							// Driver and LastUser values are skipped, matched case-insensitively,
							// so they never become attribute rows.
							if(!valueName.Equals("Driver", StringComparison.OrdinalIgnoreCase)
								&& !valueName.Equals("LastUser", StringComparison.OrdinalIgnoreCase))
							{
								var attributeImportModel = new ODBCDataSourceAttributeImportModel();
								attributeImportModel.Attribute = valueName;
								var regVal = odbcSourceRegistryKeys.GetValue(valueName);
								// Binary values are rendered as hex digit pairs with the dashes
								// removed and parsed as a decimal number; for example bytes 01 02
								// give "0102" and then 102. If any byte contains a hex letter the
								// parse fails and the value is left unset.
								if(regVal.GetType().FullName.Equals("System.Byte[]"))
								{
									if(long.TryParse(BitConverter.ToString((byte[])regVal).Replace("-", string.Empty), out long value))
									{
										attributeImportModel.Value = value;
									}
								}
								else
								{
									attributeImportModel.Value = regVal.SafeToString();
								}

								importModel.Attributes.Add(attributeImportModel);
							}
						}
						this.SystemODBC.Add(importModel);
					}
				}
			}

			// Same read against the 32-bit registry view, marked not 64-bit; a source present in
			// both views shows up twice in SystemODBC.
			var localRegistryKey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
			RegistryKey systemODBCSourceRegistryKey32 = localRegistryKey32.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
			if(systemODBCSourceRegistryKey32.IsNotEmpty())
			{
				foreach(var odbcSource in systemODBCSourceRegistryKey32.GetValueNames())
				{
					var importModel = new ODBCDataSourceImportModel();
					importModel.DataSource = odbcSource;
					importModel.Driver = systemODBCSourceRegistryKey32.GetValue(odbcSource).SafeToString();
					importModel.Is64Bit = false;

					RegistryKey odbcSourceRegistryKeys = localRegistryKey32.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + odbcSource);
					if(odbcSourceRegistryKeys.IsNotEmpty())
					{
						foreach(var valueName in odbcSourceRegistryKeys.GetValueNames())
						{
							if(!valueName.Equals("Driver", StringComparison.OrdinalIgnoreCase)
								&& !valueName.Equals("LastUser", StringComparison.OrdinalIgnoreCase))
							{
								var attributeImportModel = new ODBCDataSourceAttributeImportModel();
								attributeImportModel.Attribute = valueName;
								var regVal = odbcSourceRegistryKeys.GetValue(valueName);
								if(regVal.GetType().FullName.Equals("System.Byte[]"))
								{
									if(long.TryParse(BitConverter.ToString((byte[])regVal).Replace("-", string.Empty), out long value))
									{
										attributeImportModel.Value = value;
									}
								}
								else
								{
									attributeImportModel.Value = regVal.SafeToString();
								}

								importModel.Attributes.Add(attributeImportModel);
							}
						}
						this.SystemODBC.Add(importModel);
					}
				}
			}

			// Per-user sources go to UserODBC and are always marked not 64-bit.
			RegistryKey userODBCSourceRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
			if(userODBCSourceRegistryKey.IsNotEmpty())
			{
				foreach(var odbcSource in userODBCSourceRegistryKey.GetValueNames())
				{
					var importModel = new ODBCDataSourceImportModel();
					importModel.DataSource = odbcSource;
					importModel.Driver = userODBCSourceRegistryKey.GetValue(odbcSource).SafeToString();
					importModel.Is64Bit = false;

					RegistryKey odbcSourceRegistryKeys = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + odbcSource);
					if(odbcSourceRegistryKeys.IsNotEmpty())
					{
						foreach(var valueName in odbcSourceRegistryKeys.GetValueNames())
						{
							if(!valueName.Equals("Driver", StringComparison.OrdinalIgnoreCase)
								&& !valueName.Equals("LastUser", StringComparison.OrdinalIgnoreCase))
							{
								var attributeImportModel = new ODBCDataSourceAttributeImportModel();
								attributeImportModel.Attribute = valueName;
								var regVal = odbcSourceRegistryKeys.GetValue(valueName);
								if(regVal.GetType().FullName.Equals("System.Byte[]"))
								{
									if(long.TryParse(BitConverter.ToString((byte[])regVal).Replace("-", string.Empty), out long value))
									{
										attributeImportModel.Value = value;
									}
								}
								else
								{
									attributeImportModel.Value = regVal.SafeToString();
								}

								importModel.Attributes.Add(attributeImportModel);
							}
						}
						this.UserODBC.Add(importModel);
					}
				}
			}		
			// Selecting tab 0 before opening preselects the first system source, which enables
			// ImportODBCCommand at once when any exist.
			this.SelectedTabIndex = 0;
			this.IsODBCDataSourceImportFlyoutOpened = true;
		}

		private void ShowODBCDataSourceTable()
		{
			// Nothing happens when the table does not exist yet, so the table editor is never
			// opened on a missing table.
			var odbcTable = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
			if(odbcTable != null)
			{
				DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
				DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(odbcTable.TableName);
			}
		}

		private void AddAttribute()
		{
			// The window opens with the selected data source key as the foreign key; a row is
			// added only when the user confirms.
			var viewModel = new ODBCAttributeWindowViewModel(new ODBCAttributeWindowModel() { ForeignKey = this.SelectedModel.DataSource });

			WindowManager.CreateWindow<ODBCAttributeWindow>(viewModel, true, false);
			viewModel.ShowModalWindow();
			if(viewModel.Confirmed && viewModel.SelectedModel != null)
			{
				var table = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCSourceAttribute");
				var row = table.CreateRow();
				row[ "DataSource_" ].Value = viewModel.SelectedModel.ForeignKey;
				row[ "Attribute" ].Value = viewModel.SelectedModel.Attribute;
				row[ "Value" ].Value = viewModel.SelectedModel.Value;
				table.AddRow(row);
				this.RefreshEditedModelAttributes();
				// Picks the new row, assuming the refreshed list keeps table order with the added
				// row last.
				this.SelectedEditedModelAttribute = this.EditedModelAttributes.Last();
			}
		}

		private void EditAttribute()
		{
			var windowModel = new ODBCAttributeWindowModel();
			var viewModel = new ODBCAttributeWindowViewModel(windowModel);
			// The window is prefilled from the stored row; on confirmation only Value and
			// Attribute are written back, so the row stays linked to the same data source.
			windowModel.ForeignKey = this.SelectedEditedModelAttribute.Row["DataSource_"].ValueAsString();
			windowModel.Attribute = this.SelectedEditedModelAttribute.Row["Attribute"].ValueAsString();
			windowModel.Value = this.SelectedEditedModelAttribute.Row["Value"].ValueAsString();

			WindowManager.CreateWindow<ODBCAttributeWindow>(viewModel, true, false);
			viewModel.ShowModalWindow();
			if(viewModel.Confirmed && viewModel.SelectedModel != null && this.SelectedEditedModelAttribute.Row != null)
			{
				this.SelectedEditedModelAttribute.Row["Value"].Value = viewModel.SelectedModel.Value;
				this.SelectedEditedModelAttribute.Row["Attribute"].Value = viewModel.SelectedModel.Attribute;
				this.RefreshEditedModelAttributes();
			}
		}

		private void RemoveAttribute()
		{
			// The table is taken from the focused attribute, while the rows deleted are those in
			// the multi-selection list.
			this.SelectedEditedModelAttribute.Row.Table.DeleteRows(this.SelectedEditedModelAttributes.Select(x => x.Row).ToList());
			this.RefreshEditedModelAttributes();
		}

		private void RefreshEditedModelAttributes()
		{
			// The list is emptied when no model is being edited, when the attribute table is
			// missing, or when no row matches; otherwise it is replaced in one Reset.
			if(EditedModel != null)
			{
				var odbcSourceAttributeTable = MsiDatabaseManager.GetDatabase().FindTable("ODBCSourceAttribute");
				// If the ODBCSourceAttribute table does not exist, the attribute list is cleared.
				if(odbcSourceAttributeTable.IsNotEmpty())
				{
					// Matches the DataSource_ foreign key against the edited model's DataSource
					// key.
					var foundAttributes = odbcSourceAttributeTable.FindRows().Where("DataSource_", EditedModel.DataSource).GetResultList();
					if(foundAttributes.IsNotEmpty())
					{
						var attributeModels = foundAttributes.Select(x => new ODBCSourceAttributeModel(x));
						this.EditedModelAttributes.Reset(attributeModels);
					}
					else
					{
						this.EditedModelAttributes.Clear();
					}
				}
				else
				{
					this.EditedModelAttributes.Clear();
				}
			}
			else
			{
				this.EditedModelAttributes.Clear();
			}
		}

		private void ShowAttributeRow()
		{
			if(this.SelectedModel != null && this.SelectedModel.Row != null && this.SelectedModel.Row.Table != null)
			{
				if(this.SelectedModel?.DataSource != null && this.SelectedEditedModelAttribute != null)
				{
					// The row is looked up again by primary key and its key is what gets passed on
					// to select it in the table editor.
					var row = this.SelectedEditedModelAttribute.Row.Table.FindRows().Where(this.SelectedEditedModelAttribute.Row.PrimaryKey).GetSingleResult();
					var tableToShowName = this.SelectedEditedModelAttribute.Row.Table.TableName;
					if(this.IsFlyoutOpened)
					{
						// The editing flyout is closed first so that it does not stay over the
						// table editor.
						this.IsFlyoutOpened = false;
					}
					DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
					DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(tableToShowName);
					DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(row.PrimaryKey);
				}
			}
		}

		[EventListener(Event = typeof(LicenseActivatedEvent))]
		private void UpdateProFields()
		{
			OnPropertyChanged("ImportODBCText");
		}

		private void CloseODBCDataSourceImportFlyout()
		{
			IsODBCDataSourceImportFlyoutOpened = false;
		}
	}
}
