/*
 * Manages AppSearch entries in the shared MSI database, mainly one pattern: a property's value is
 * written to the registry at install and read back by a registry search on later runs. Creation
 * makes sure of several rows: an AppSearch action in InstallExecuteSequence, an AppSearch row for
 * the property, and the shared "AppSearch_Property_C" component linked to the main feature. It
 * also makes a Registry row that writes "[Property]" under the chosen key and a RegLocator row
 * with the same name and key, then points the AppSearch signature at that locator. Removal deletes
 * those rows in turn and then either moves the shared component's key path or deletes the
 * component. IsAddPropertyToAppSearchChecked tells whether every given property has the full set
 * of rows, and GetAppSearchType classifies a signature by the locator tables that hold it.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class AppSearchService : IAppSearchService
    {
        public const string DefaultSignatureFkValue = "AppSearchSignature";
        /// <summary>
        /// [ProductName] and [ProductVersion] are formatted-text property references. The repair
        /// key therefore changes between product versions, while the upgrade key stays the same
        /// across them.
        /// </summary>
        public const string SaveOnRepairRegistryKey = @"Software\[ProductName]\[ProductVersion]";
        public const string SaveOnUpgradeRegistryKey = @"Software\[ProductName]";

        private const string AppSearch = "AppSearch";
        private const string AppSearchPropertyComponentKey = "AppSearch_Property_C";

        /// <summary>
        /// In the Component table's Attributes column, 4 marks the KeyPath as the key of a Registry
        /// row.
        /// </summary>
        private const int RegTypeComponentAttribute = 4;
        /// <summary>
        /// Root 2 is HKEY_LOCAL_MACHINE in both the Registry and RegLocator tables.
        /// </summary>
        private const int DefaultRegistryRoot = 2;
        private const int DefaultRegLocatorType = 2;

        /// <summary>
        /// The checks run in order. A signature found in both DrLocator and Signature is File, one
        /// in DrLocator alone is Directory, one in RegLocator is Registry, and anything else,
        /// including a blank signature or missing tables, is Error.
        /// </summary>
        public AppSearchType GetAppSearchType(string signatureValue)
        {
            var appSearchTable = MsiDatabaseManager.GetDatabase().FindTable(AppSearch);
            var signatureTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.SignatureTable);
            var drLocatorTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.DrLocatorTable);
            var regLocatorTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.RegLocatorTable);

            if (IsFileAppSearch(drLocatorTable, signatureTable, signatureValue)) return AppSearchType.File;
            if (IsDirAppSearch(drLocatorTable, signatureValue)) return AppSearchType.Directory;
            if (IsRegistryAppSearch(regLocatorTable, signatureValue)) return AppSearchType.Registry;
            return AppSearchType.Error;
        }

        /// <summary>
        /// Creates any of the needed tables that are missing and always uses the repair key.
        /// </summary>
        public void CreateRegistryAppSearchForProperty(string propertyName)
        {
            MsiDataTable appSearchTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.AppSearchTable);
            MsiDataTable registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.RegistryTable);
            MsiDataTable componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.ComponentTable);
            MsiDataTable regLocatorTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.RegLocatorTable);
            MsiDataTable installExecuteSequenceTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.InstallExecuteSequenceTable);
            MsiDataTable featureTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureTable);
            MsiDataTable featureComponentTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureComponentsTable);

            CreateRegistryAppSearchForProperty(propertyName, appSearchTable, registryTable, componentTable, regLocatorTable, installExecuteSequenceTable, featureTable, featureComponentTable, SaveOnRepairRegistryKey);
        }

        public void RemoveRegistryAppSearchForProperty(string propertyName)
        {
            // Removal undoes the create path table by table. Each later lookup reads the row found
            // in the previous step, so a property with no AppSearch or RegLocator row stops there.
            MsiDataTable appSearchTable = MsiDatabaseManager.GetDatabase().FindTable(AppSearch);
            MsiDataRow appSearchRow = appSearchTable.FindRows()
                .Where(MsiDatabaseConstants.AppSearchColumns.Property, propertyName)
                .GetSingleResult();
            if (appSearchRow == null)
            {
                return;
            }
            // The deleted row object is still read below for its Signature value.
            appSearchTable.DeleteRow(appSearchRow);

            MsiDataTable regLocatorTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.RegLocatorTable);
            // The locator must match both the property name and the signature the AppSearch row
            // pointed at.
            MsiDataRow regLocatorRow = regLocatorTable.FindRows()
                .Where(MsiDatabaseConstants.RegLocatorColumns.Name, propertyName)
                .Where(MsiDatabaseConstants.RegLocatorColumns.Signature, appSearchRow[MsiDatabaseConstants.AppSearchColumns.Signature].ValueAsString())
                .GetSingleResult();
            if (regLocatorRow == null)
            {
                return;
            }
            regLocatorTable.DeleteRow(regLocatorRow);

            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.RegistryTable);
            // The Registry row is matched on name, the locator's key and the "[Property]" value,
            // not on root or component.
            MsiDataRow registryRow = registryTable.FindRows()
                .Where(MsiDatabaseConstants.RegistryColumns.Name, propertyName)
                .Where(MsiDatabaseConstants.RegistryColumns.Key, regLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Key].ValueAsString())
                .Where(MsiDatabaseConstants.RegistryColumns.Value, "[" + propertyName + "]")
                .GetSingleResult();
            string registryKeyPathToAdjust = null;
            if (registryRow != null)
            {
                registryTable.DeleteRow(registryRow);
                // The deleted row's primary key is kept so it can be compared with the shared
                // component's key path.
                registryKeyPathToAdjust = registryRow.PrimaryKey.SafeToString();
            }

            MsiDataTable componentTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.ComponentTable);
            MsiDataRow appSearchComponentForAddProperty = FindAppSearchComponentForAddProperty(componentTable);
            if (appSearchComponentForAddProperty != null)
            {
                // Looks for a registry row that still belongs to the shared component after the
                // delete.
                MsiDataRow registryComponentForAddProperty = registryTable.FindRows()
                    .Where(MsiDatabaseConstants.RegistryColumns.Component, AppSearchPropertyComponentKey).GetSingleResult();
                if ((registryComponentForAddProperty != null && registryKeyPathToAdjust != null))
                {
                    // If the deleted row was the component's key path, the key path moves to the
                    // remaining registry row and the registry key-path attribute is set again.
                    if (appSearchComponentForAddProperty[MsiDatabaseConstants.ComponentColumns.KeyPath].ValueAsString() ==
                        registryKeyPathToAdjust)
                    {
                        appSearchComponentForAddProperty[MsiDatabaseConstants.ComponentColumns.Attributes].Value = RegTypeComponentAttribute;
                        appSearchComponentForAddProperty[MsiDatabaseConstants.ComponentColumns.KeyPath].Value =
                            registryComponentForAddProperty.PrimaryKey.SafeToString();
                    }
                }
                else
                {
                    // Reached when no registry row of the shared component remains, or when no
                    // Registry row was deleted above. The shared component and all of its
                    // FeatureComponents links are then deleted.
                    MsiDataTable featureComponentTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.FeatureComponentsTable);

                    componentTable.DeleteRow(appSearchComponentForAddProperty);
                    ICollection<MsiDataRow> featureComponentRowsToDelete = featureComponentTable.FindRows()
                        .Where(MsiDatabaseConstants.FeatureComponentsColumns.Component, AppSearchPropertyComponentKey)
                        .GetResultList();
                    if (featureComponentRowsToDelete != null)
                    {
                        featureComponentTable.DeleteRows(featureComponentRowsToDelete.ToList());
                    }
                }
            }
        }

        public void CreateRegistryAppSearchForProperty(MsiProperty property, BuilderContext context)
        {
            string searchKey;
            // A null SaveOnUpgrade counts as false, so the repair key is used. The tables come
            // from the BuilderContext instead of being looked up.
            if (property.SaveOnUpgrade ?? false)
            {
                searchKey = SaveOnUpgradeRegistryKey;
            }
            else
            {
                searchKey = SaveOnRepairRegistryKey;
            }

            CreateRegistryAppSearchForProperty(property.Name, context.AppSearchTable, context.RegistryTable, context.ComponentTable, context.RegLocatorTable, context.InstallExecuteSequenceTable, context.FeatureTable, context.FeatureComponentTable, searchKey);
        }

        public bool IsAddPropertyToAppSearchChecked(IEnumerable<string> propertyList)
        {
            // Returns false for an empty list and at the first property that lacks a table or row,
            // and true only when every property has all three rows. Unlike removal, the Registry
            // match here does not check the key.
            if (propertyList.IsEmpty())
            {
                return false;
            }

            foreach (string property in propertyList)
            {
                // Each table is fetched again on every pass through the loop.
                MsiDataTable appSearchTable = MsiDatabaseManager.GetDatabase().FindTable(AppSearch);
                if (appSearchTable == null)
                {
                    return false;
                }
                MsiDataRow appSearchRow = appSearchTable.FindRows()
                    .Where(MsiDatabaseConstants.AppSearchColumns.Property, property)
                    .GetSingleResult();
                if (appSearchRow == null)
                {
                    return false;
                }

                MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.RegistryTable);
                if (registryTable == null)
                {
                    return false;
                }
                MsiDataRow registryRow = registryTable.FindRows()
                    .Where(MsiDatabaseConstants.RegistryColumns.Name, property)
                    .Where(MsiDatabaseConstants.RegistryColumns.Value, "[" + property + "]")
                    .GetSingleResult();
                if (registryRow == null)
                {
                    return false;
                }

                MsiDataTable regLocatorTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.RegLocatorTable);
                if (regLocatorTable == null)
                {
                    return false;
                }
                MsiDataRow regLocatorRow = regLocatorTable.FindRows()
                    .Where(MsiDatabaseConstants.RegLocatorColumns.Name, property)
                    .Where(MsiDatabaseConstants.RegLocatorColumns.Signature, appSearchRow[MsiDatabaseConstants.AppSearchColumns.Signature].ValueAsString())
                    .GetSingleResult();
                if (regLocatorRow == null)
                {
                    return false;
                }

            }

            return true;
        }

        private void CreateRegistryAppSearchForProperty(string propertyName, MsiDataTable appSearchTable, MsiDataTable registryTable, 
            MsiDataTable componentTable, MsiDataTable regLocatorTable, MsiDataTable installExecuteSequenceTable, MsiDataTable featureTable, MsiDataTable featureComponentTable,
            string searchRegistryKey = @"Software\[ProductName]\[ProductVersion]")
        {
            // Makes sure the Signature table is present in the database.
            MsiDatabaseUtils.FindOrInitPredefinedTable(MsiDatabaseConstants.SignatureTable);

            MsiDataRow execSeqencRow = installExecuteSequenceTable.FindRows()
                .Where(MsiDatabaseConstants.InstallExecuteSequenceColumns.Action, AppSearch).GetSingleResult();

            // The AppSearch action is added at sequence 50 only when no row exists; an existing
            // row keeps its own sequence.
            if (execSeqencRow == null)
            {
                execSeqencRow = installExecuteSequenceTable.CreateRow();
                execSeqencRow[MsiDatabaseConstants.InstallExecuteSequenceColumns.Action].Value = AppSearch;
                execSeqencRow[MsiDatabaseConstants.InstallExecuteSequenceColumns.Sequence].Value = 50;
                installExecuteSequenceTable.AddRow(execSeqencRow);
            }

            MsiDataRow appSearchRow = appSearchTable.FindRows()
                .Where(MsiDatabaseConstants.AppSearchColumns.Property, propertyName).GetSingleResult();

            int appSearchSignatureLength = appSearchTable.GetColumn(MsiDatabaseConstants.AppSearchColumns.Signature).Size;
            // A signature is generated even when an AppSearch row already exists. In that case the
            // AppSearch row is pointed at the RegLocator row's signature below.
            string generatedSignature = MsiDatabaseUtils.GenerateUniqueKey(appSearchTable, MsiDatabaseConstants.RegLocatorColumns.Signature, DefaultSignatureFkValue);

            // A new AppSearch row takes the generated signature. An existing row keeps its own
            // until the final assignment at the end of this method.
            if (appSearchRow == null)
            {
                appSearchRow = appSearchTable.CreateRow();
                appSearchRow[MsiDatabaseConstants.AppSearchColumns.Property].Value = propertyName;
                appSearchRow[MsiDatabaseConstants.AppSearchColumns.Signature].Value = generatedSignature;
                appSearchTable.AddRow(appSearchRow);
            }

            ////Create Appsearch component
            MsiDataRow appSearchComponentRow = FindAppSearchComponentForAddProperty(componentTable);
            // The shared component is built once, with TARGETDIR, a fresh GUID and the Local
            // attribute, and is linked to the main feature; later calls reuse it.
            if (appSearchComponentRow == null)
            {
                appSearchComponentRow = InitAppSearchComponentForAddProperty(componentTable);
                componentTable.AddRow(appSearchComponentRow);

                //Connect this component to the main feature.
                MsiDatabaseUtils.ConnectComponentToMainFeature(featureTable, featureComponentTable, appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.Component].ValueAsString());
            }

            MsiDataRow registryRow = registryTable.FindRows()
                .Where(MsiDatabaseConstants.RegistryColumns.Name, propertyName)
                .Where(MsiDatabaseConstants.RegistryColumns.Key, searchRegistryKey)
                .Where(MsiDatabaseConstants.RegistryColumns.Value, "["+propertyName+"]")
                .GetSingleResult();

            // Every new Registry row becomes the shared component's key path with attribute 4, so
            // the key path points at the most recently added row.
            if (registryRow == null)
            {
                registryRow = registryTable.CreateRow();
                string registryPrimaryKey = MsiDatabaseUtils.GenerateUniqueKey(registryTable, MsiDatabaseConstants.RegistryColumns.Registry, AppSearch, "_REG");

                registryRow[MsiDatabaseConstants.RegistryColumns.Registry].Value = registryPrimaryKey;
                registryRow[MsiDatabaseConstants.RegistryColumns.Root].Value = DefaultRegistryRoot;
                registryRow[MsiDatabaseConstants.RegistryColumns.Key].Value = searchRegistryKey;
                registryRow[MsiDatabaseConstants.RegistryColumns.Name].Value = propertyName;
                registryRow[MsiDatabaseConstants.RegistryColumns.Value].Value = "[" + propertyName + "]";
                registryRow[MsiDatabaseConstants.RegistryColumns.Component].Value = AppSearchPropertyComponentKey;
                registryTable.AddRow(registryRow);

                appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.Attributes].Value = RegTypeComponentAttribute;
                appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.KeyPath].Value = registryPrimaryKey;

            }

            // The locator is matched on name and key only. An existing locator keeps its
            // signature, and the AppSearch row is repointed at it: with locator "Sig1" and
            // AppSearch "Sig2", the AppSearch row ends with "Sig1".
            MsiDataRow registryLocatorRow = regLocatorTable.FindRows()
                .Where(MsiDatabaseConstants.RegLocatorColumns.Name, propertyName)
                .Where(MsiDatabaseConstants.RegLocatorColumns.Key, searchRegistryKey)
                .GetSingleResult();

            if (registryLocatorRow == null)
            {
                registryLocatorRow = regLocatorTable.CreateRow();
                registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Signature].Value = generatedSignature;
                registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Root].Value = DefaultRegistryRoot;
                registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Key].Value = searchRegistryKey;
                registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Name].Value = propertyName;
                registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Type].Value = DefaultRegLocatorType; // 0: directory, 1: file, 2: raw registry value
                regLocatorTable.AddRow(registryLocatorRow);
            }

            appSearchRow[MsiDatabaseConstants.AppSearchColumns.Signature].Value = registryLocatorRow[MsiDatabaseConstants.RegLocatorColumns.Signature].ValueAsString();
        }

        private bool IsFileAppSearch(MsiDataTable drLocatorTable, MsiDataTable signatureTable, string signatureValue)
        {
            // A file search needs the signature in both DrLocator and Signature; a tie with the
            // directory check goes to File because File is tested first.
            return (drLocatorTable != null && signatureTable != null) &&
                   (FindRow(drLocatorTable, MsiDatabaseConstants.DrLocatorColumns.Signature, signatureValue) != null &&
                    FindRow(signatureTable, MsiDatabaseConstants.SignatureColumns.Signature, signatureValue) != null);
        }

        private bool IsDirAppSearch(MsiDataTable drLocatorTable, string signatureValue)
        {
            return (drLocatorTable != null) &&
                   FindRow(drLocatorTable, MsiDatabaseConstants.DrLocatorColumns.Signature, signatureValue) != null;
        }

        private bool IsRegistryAppSearch(MsiDataTable regLocatorTable, string signatureValue)
        {
            return (regLocatorTable != null) &&
                   FindRow(regLocatorTable, MsiDatabaseConstants.RegLocatorColumns.Signature, signatureValue) != null;
        }

        private MsiDataRow FindRow(MsiDataTable table, string columnToSearch, string valueToSearch)
        {
            // A null or empty value returns null without querying, so every Is* check is false for
            // a blank signature.
            if (!valueToSearch.IsNotEmpty()) return null;

            return table.FindRows()
                .Where(columnToSearch, valueToSearch)
                .GetSingleResult();
        }

        private MsiDataRow FindAppSearchComponentForAddProperty(MsiDataTable componentTable)
        {
            return componentTable.FindRows()
                    .Where(MsiDatabaseConstants.ComponentColumns.Component, AppSearchPropertyComponentKey)
                    .GetSingleResult();
        }

        /// <summary>
        /// Only builds the row; the caller adds it to the table and links it to a feature.
        /// </summary>
        private MsiDataRow InitAppSearchComponentForAddProperty(MsiDataTable componentTable)
        {
        MsiDataRow appSearchComponentRow = componentTable.CreateRow();
            appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.Component].Value = AppSearchPropertyComponentKey;
            appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.ComponentId].Value = MsiDatabaseUtils.GenerateGuid();
            appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.Directory].Value = MsiDatabaseConstants.TargetDir;
            appSearchComponentRow[MsiDatabaseConstants.ComponentColumns.Attributes].Value = (int)MsiComponentAttributes.Local;

            return appSearchComponentRow;
        }
    }
}
