/*
 * Drives the editor for the Upgrade table on top of UpgradeEditorModel rows. Inserting a row also
 * registers its action property in the SecureCustomProperties entry of the Property table and
 * makes sure the two standard actions exist. Removing rows takes their names out of that list
 * again. Import opens an earlier MSI package, moves the current package's codes and version
 * forward, and then either re-targets existing rows to the new version or inserts a new one. When
 * the upgrade code is unchanged, a detect-only row, an error custom action and a sequence entry
 * are added as well.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.UI.Upgrade
{
  using Commons;
  using Commons.Events;
  using Database;
  using Database.Events;
  using Events;
  using Models;
  using Msi.Builder;
  using Presentation;
  using Properties;
  using Services;
  using Shared;
  using ViewModels;

  public class UpgradeEditorViewModel : GenericSmartUIEditorViewModel<UpgradeEditorModel>
  {
    /// <summary>
    /// Collapses any run of semicolons into one, for example "A;;;B" becomes "A;B", after list
    /// edits that may leave empty entries.
    /// </summary>
    private static readonly Regex RepeatedSemicolonsRegex = new Regex(";+");

    public UpgradeEditorViewModel()
    {
      // Remove is enabled only while a model is selected.
      RemoveSelectedCommand = new CommandDelegate(RemoveSelected, () => SelectedModel != null);
      ShowUpgradeTableCommand = new CommandDelegate(ShowUpgradeTable);
      DefaultValuesCommand = new CommandDelegate(SetDefaultValues);
      ImportCommand = new AsyncCommandDelegate(Import);
    }

    public ICommand ShowUpgradeTableCommand { get; }

    public ICommand DefaultValuesCommand { get; }

    public ICommand ImportCommand { get; }

    public string AutoUpgradeConfiguratorText => "Auto-Upgrade Configurator";

    public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
    {
      // The event carries both the deleted and the added row of a key change. Only changes to the
      // Upgrade table matter here, and the model that held the old key is pointed at the
      // replacement row.
      if (appEvent.DeletedRow.Table.TableName.Equals(GetManagedTableName()))
      {
        Models
          .SingleOrDefault(x => x.Row.PrimaryKey.Equals(appEvent.DeletedRow.PrimaryKey))
          .Replace(appEvent.AddedRow);
      }
    }

    protected override void InsertNew()
    {
      // An empty Attributes cell becomes 0 so the stored row holds a number and the flag
      // properties can convert it.
      if (EditedModel.Attributes.IsEmpty())
      {
        EditedModel.Attributes = 0;
      }

      // Read before the row is added; this is the name that gets registered in
      // SecureCustomProperties.
      var actionPropertyValue = EditedModel.ActionProperty.SafeToString();
      var upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
      // If the database has no Upgrade table yet, the edited row's own table is attached and
      // looked up again before the row is added to it.
      if (upgradeTable == null)
      {
        MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
        upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
      }
      upgradeTable.AddRow(EditedModel.Row);
      SetSecureCustomPropertiesProperty(actionPropertyValue);
      // Ensures both standard actions are present, with sequence numbers 1499 and 300.
      DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveExistingProducts", 1499);
      DependencyManager.Find<CustomActionService>().AddStandartAction("FindRelatedProducts", 300);
    }

    protected void RemoveSelected()
    {
      // Loops over a copy because rows are deleted inside the loop.
      foreach (var model in SelectedModels.ToList())
      {
        var actionProperty = model.Row["ActionProperty"].ValueAsString();
        var securedProperty = MsiDatabaseUtils
          .FindOrInitPredefinedTable("Property")
          .FindRows()
          .Where("Property", "SecureCustomProperties")
          .GetSingleResult();

        // Contains is only a substring test to decide whether to rewrite the list; the rebuild
        // below compares whole entries split on ';'.
        if (securedProperty != null && securedProperty["Value"].ValueAsString().Contains(actionProperty))
        {
          var value = string.Empty;
          // For example, "A;UPG;B" with actionProperty "UPG" becomes ";A;B" here, which is then
          // trimmed to "A;B".
          var propertyNames = securedProperty["Value"].ValueAsString().Split(';');
          foreach (var propertyName in propertyNames)
          {
            if (propertyName != actionProperty)
            {
              value += ";" + propertyName;
            }
          }

          value = RepeatedSemicolonsRegex.Replace(value, ";");
          //Remove the first and last ';' if they exist
          if (value.IsNotEmpty())
          {
            if (value.EndsWith(";"))
            {
              value = value.RemoveLast();
            }

            if (value.StartsWith(";"))
            {
              value = value.RemoveFirst();
            }

            securedProperty["Value"].Value = value;
          }
          else
          {
            // If no entries remain, the whole SecureCustomProperties row is deleted instead of
            // being left empty.
            securedProperty.Table.DeleteRow(securedProperty);
          }
        }

        // The model's own row is deleted only after its name has been taken out of the property
        // list.
        model.Row.Table.DeleteRow(model.Row);
      }
    }

    protected override string GetManagedTableName()
    {
      return "Upgrade";
    }

    protected override string GetLoadingDisplayValue()
    {
      return "Loading Upgrade Editor";
    }

    private void SetDefaultValues()
    {
      // Defaults come from the package's own properties; the null-conditional operator leaves null
      // when a property is absent.
      var upgradeCode = MsiDatabaseUtils.GetProperty("UpgradeCode")?.ToString();
      var productVersion = MsiDatabaseUtils.GetProperty("ProductVersion")?.ToString();

      SetDefaultValues(upgradeCode, productVersion);
    }

    private void SetDefaultValues(string upgradeCode, string productVersion)
    {
      // An empty upgrade code keeps the current value, but VersionMax is always overwritten, even
      // with null.
      if (upgradeCode.IsNotEmpty())
      {
        EditedModel.UpgradeCode = upgradeCode;
      }

      EditedModel.VersionMax = productVersion;
      var upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
      var actionPropertyValue = "UPGRADEPROPERTY";
      if (upgradeTable == null)
      {
        EditedModel.ActionProperty = actionPropertyValue;
      }
      else
      {
        var count = 1;
        EditedModel.ActionProperty = actionPropertyValue;
        // Searches for the first free name. With UPGRADEPROPERTY and UPGRADEPROPERTY1 already
        // taken, the loop tries UPGRADEPROPERTY1, then UPGRADEPROPERTY2, and stops there.
        while (upgradeTable.Rows.Where(x => x["ActionProperty"].ValueAsString().Equals(actionPropertyValue)).Count() > 0)
        {
          actionPropertyValue = "UPGRADEPROPERTY" + count;
          EditedModel.ActionProperty = actionPropertyValue;
          count++;
        }
      }

      // Re-validates so the required-field errors match the new defaults.
      EditedModel.Validate();
    }

    private void SetSecureCustomPropertiesProperty(string actionPropertyValue)
    {
      var database = MsiDatabaseManager.GetDatabase();

      var propertyTable = database.FindTable("Property") ?? database.CreatePredefinedTable("Property");
      var securedProperty = propertyTable
        .FindRows()
        .Where("Property", "SecureCustomProperties")
        .GetSingleResult();
      // Tests whether the name already appears as an entry in the list; the name is appended only
      // when there is no match.
      var securedPropertyRgx = new Regex(actionPropertyValue + ";+|" + ";+" + actionPropertyValue + ";+|^" + actionPropertyValue + "$|;" + actionPropertyValue + "$|^" + actionPropertyValue + ";");

      if (securedProperty == null)
      {
        // With no SecureCustomProperties row yet, a new row is created whose value is just this
        // one name.
        var row = propertyTable.CreateRow();
        row["Property"].Value = "SecureCustomProperties";
        row["Value"].Value = actionPropertyValue;
        propertyTable.AddRow(row);
      }
      else if (!securedPropertyRgx.Match(securedProperty["Value"].ValueAsString()).Success)
      {
        // Existing "A" plus "B" gives "A;B"; an empty or null existing value gives ";B", and the
        // leading separator is then dropped to leave "B".
        var value = securedProperty["Value"].Value + ";" + actionPropertyValue;
        value = RepeatedSemicolonsRegex.Replace(value, ";");
        if (value.Substring(0, 1) == ";")
        {
          value = value.Substring(1, value.Length - 1);
        }
        securedProperty["Value"].Value = value;
      }

      // A table created as predefined is not part of the database until it is added here.
      if (!propertyTable.AddedToDatabase)
      {
        database.AddTable(propertyTable);
      }
    }

    private void ShowUpgradeTable()
    {
      var upgradeTable = MsiDatabaseManager.GetDatabase().FindTable("Upgrade");
      // Without an Upgrade table nothing happens. Otherwise the table editor is shown first and
      // the Upgrade table is then selected inside it.
      if (upgradeTable != null)
      {
        DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
        DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(upgradeTable.TableName);
      }
    }

    private async Task Import()
    {
      // The whole import runs through the license evaluator.
      await ProLicenseFeatureController.EvaluateAndRun(() =>
      {
        var path = SelraTix.Services.OpenFileServiceHelpers.SelectFileWithDialog(".msi", "Windows Installer Files (.msi)|*.msi");

        // A cancelled file dialog ends the import with nothing changed.
        if (path.IsEmpty())
        {
          return;
        }

        ImportUpgradeViewModel validationViewModel;
        var previousDatabase = new MsiDatabase();
        var currentDatabase = MsiDatabaseManager.GetDatabase();
        // The earlier package is opened as a separate database and closed in finally, even if
        // building the view model throws. Everything read later from validationViewModel happens
        // after this close.
        try
        {
          previousDatabase.OpenDatabase(path);
          validationViewModel = new ImportUpgradeViewModel(previousDatabase, currentDatabase);
        }
        finally
        {
          previousDatabase.Close();
        }

        validationViewModel.Validate();

        // With errors, a modal window is shown and the import goes on only if the user confirms;
        // without errors it goes straight on.
        if (validationViewModel.HasErrors)
        {
          WindowManager.CreateWindow<ImportUpgradeWindow>(validationViewModel, true, false);
          validationViewModel.ShowModalWindow();

          if (!validationViewModel.Confirmed)
          {
            return;
          }
        }

        foreach (var model in Models)
        {
          // Guard before any change is made: with an old version of 1.0 and an existing row for
          // the same upgrade code whose VersionMax is 2.0, 2.0 > 1.0 and the import stops.
          if (Equals(model.UpgradeCode, validationViewModel.OldUpgradeCode) && Version.TryParse(model.VersionMax.SafeToString(), out var versionMax))
          {
            if (Version.TryParse(validationViewModel.OldProductVersion, out var oldProductVer) && versionMax.CompareTo(oldProductVer) > 0)
              throw new AppRuntimeException("Upgrade for this package is already configured.");
          }
        }

        var rowUpdated = false;
        var rows = Models.Select(model => model.Row).ToList();
        // Parse throws on a malformed version before any property is written.
        Version.Parse(validationViewModel.ProductVersion); // NOSONAR - Gets the value to validate
        var oldVersion = Version.Parse(validationViewModel.OldProductVersion);

        // The current package takes its product code, upgrade code, version and package code from
        // the view model.
        MsiDatabaseUtils.SetProperty("ProductCode", validationViewModel.ProductCode, true);
        MsiDatabaseUtils.SetProperty("UpgradeCode", validationViewModel.UpgradeCode, true);
        MsiDatabaseUtils.SetProperty("ProductVersion", validationViewModel.ProductVersion, true);

        currentDatabase.SummaryInfo.PackageCode = validationViewModel.PackageCode;

        // Rows for the old upgrade code whose VersionMin or VersionMax equals the old version are
        // moved to the new one: with old 1.0.0 and new 1.1.0, VersionMax 1.0.0 becomes 1.1.0.
        foreach (var row in rows)
        {
          if (Equals(row["UpgradeCode"].ValueAsString(), validationViewModel.OldUpgradeCode))
          {
            if (Version.TryParse(row["VersionMin"].ValueAsString(), out var versionMin))
            {
              if (oldVersion.CompareTo(versionMin) == 0)
              {
                row["VersionMin"].Value = validationViewModel.ProductVersion;
                rowUpdated = true;
              }
            }

            if (Version.TryParse(row["VersionMax"].ValueAsString(), out var versionMax))
            {
              if (oldVersion.CompareTo(versionMax) == 0)
              {
                row["VersionMax"].Value = validationViewModel.ProductVersion;
                rowUpdated = true;
              }
            }
          }
        }

        if (!rowUpdated)
        {
          // When no row matched, a new row is built. StartAddNew runs first if a model is
          // selected, so the defaults land on a new model and not on the selected one.
          if (SelectedModel != null)
          {
            StartAddNew();
          }

          // The new row keeps the old upgrade code and takes the new product version as its
          // maximum.
          SetDefaultValues(validationViewModel.OldUpgradeCode, validationViewModel.ProductVersion);
          try
          {
            ValidateAndInsertNew();
          }
          catch
          {
            // On failure the editor is reset with StartAddNew before the exception is rethrown.
            StartAddNew();
            throw;
          }

        }

        // The detect-only setup is added only when the upgrade code has not changed.
        if (validationViewModel.OldUpgradeCode == validationViewModel.UpgradeCode)
        {
          SetNewProductFoundProperty(currentDatabase, validationViewModel.OldUpgradeCode, validationViewModel.ProductVersion);
        }
      });
    }

    private void SetNewProductFoundProperty(MsiDatabase database, string upgradeCode, string version)
    {
      // Looks for an existing detect-only row with the same upgrade code and a VersionMin equal to
      // the version; if one exists, nothing is added.
      var upgradeRow = Models.Select(model => model.Row)
        .Where(row => Equals(upgradeCode, row["UpgradeCode"].ValueAsString()))
        .Where(row =>
        {
          if (Version.TryParse(row["VersionMin"].ValueAsString(), out var versionMin))
          {
            if (Version.TryParse(version, out var productVersion) && productVersion.CompareTo(versionMin) == 0)
            {
              return true;
            }
          }

          return false;
        })
        .Where(row =>
        {
          return ((MsiDatabaseConstants.UpgradeAttributes)(int)row["Attributes"].Value).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesOnlyDetect);
        })
        .FirstOrDefault();


      if (upgradeRow != null)
      {
        return;
      }

      var upgrade = database.FindTable("Upgrade") ?? database.CreatePredefinedTable("Upgrade");
      // The new row starts at this version, is marked detect-only, and reports through the
      // property NEWERPRODUCTFOUND.
      upgradeRow = upgrade.CreateRow();

      upgradeRow["UpgradeCode"].Value = upgradeCode;
      upgradeRow["VersionMin"].Value = version;
      upgradeRow["Attributes"].Value = (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesOnlyDetect;
      upgradeRow["ActionProperty"].Value = "NEWERPRODUCTFOUND";
      upgrade.AddRow(upgradeRow);

      if (!upgrade.AddedToDatabase)
      {
        database.AddTable(upgrade);
      }

      // The property is registered in SecureCustomProperties in the same way as user rows.
      SetSecureCustomPropertiesProperty("NEWERPRODUCTFOUND");

      var customActionTable = database.FindTable("CustomAction") ?? database.CreatePredefinedTable("CustomAction");
      var customActionRow = customActionTable.FindRows().Where("Action", "CA_NEWERPRODUCTFOUND").GetSingleResult();

      // An existing custom action ends the method here, which also skips the sequence step below.
      if (customActionRow != null)
      {
        return;
      }

      customActionRow = customActionTable.CreateRow();

      customActionRow["Action"].Value = "CA_NEWERPRODUCTFOUND";
      // The custom action shows the Target text as an error message.
      customActionRow["Type"].Value = CustomActionTypes.DisplayErrorMessage;
      customActionRow["Target"].Value = "A higher version is already installed.";

      customActionTable.AddRow(customActionRow);

      if (!customActionTable.AddedToDatabase)
      {
        database.AddTable(customActionTable);
      }

      var installExecuteSequence = database.FindTable("InstallExecuteSequence") ?? database.CreatePredefinedTable("InstallExecuteSequence");
      // The custom action is placed one step after whatever Sequence the returned row holds: 300
      // gives 301.
      var findRelatedProductsSequence = MsiDatabaseUtils
        .AddStandartAction(installExecuteSequence, "FindRelatedProducts", 300)["Sequence"].Value.ToInt();

      // NEWERPRODUCTFOUND is passed as the extra argument alongside the action name and its
      // sequence.
      MsiDatabaseUtils.AddStandartAction(installExecuteSequence, "CA_NEWERPRODUCTFOUND", ++findRelatedProductsSequence, "NEWERPRODUCTFOUND");

      if (!installExecuteSequence.AddedToDatabase)
      {
        database.AddTable(installExecuteSequence);
      }
    }

    /// <summary>
    /// When a license is activated, bindings are told to read the configurator label again.
    /// </summary>
    [EventListener(Event = typeof(LicenseActivatedEvent))]
    private void Update()
    {
      OnPropertyChanged("AutoUpgradeConfiguratorText");
    }
  }
}
