/*
 * Classifies an MSI search signature as a file, directory or registry search by looking it up in
 * the Signature, DrLocator and RegLocator tables, and adds registry-backed searches that let a
 * property keep its value. Lookups read the current database from MsiDatabaseManager, while
 * creation goes through MsiDatabaseUtils, which finds or initialises each predefined table before
 * rows are added. Creating a search writes linked rows across AppSearch, Registry, Component,
 * RegLocator and InstallExecuteSequence that share one generated signature and one component key.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System.Linq;

namespace SelraTix.Services
{

    public class AppSearchService : IAppSearchService
    {

        /// <summary>
        /// Base text from which unique Signature_ keys in the AppSearch table are generated.
        /// </summary>
        public const string DefaultSignatureFkValue = "AppSearchSignature";
        private const string AppSearch = "AppSearch";
        /// <summary>
        /// Key of the single component that owns every Registry row this service writes; it is
        /// created once and then reused.
        /// </summary>
        private const string AppSearchPropertyComponentKey = "AppSearch_Property_C";
        // https://msdn.microsoft.com/en-us/library/windows/desktop/aa371240(v=vs.85).aspx
        private const int RegTypeComponentAttribute = 4;
        // https://msdn.microsoft.com/en-us/library/windows/desktop/aa372099(v=vs.85).aspx HKLM
        private const int DefaultRegistryRoot = 2;
        // Product name and version
        private const string DefaultRegistryKey = "Software\\[ProductName]\\[ProductVersion]";
        // https://msdn.microsoft.com/en-us/library/windows/desktop/aa370101(v=vs.85).aspx
        private const int DefaultRegLocatorType = 2;


        /// <summary>
        /// Returns the first kind that matches, in the order file, directory, registry, or Error
        /// when nothing matches or the needed tables are missing.
        /// </summary>
        public AppSearchType GetAppSearchType(string signatureValue)
        {
            MsiDatabaseManager.GetDatabase().FindTable(AppSearch);
            MsiDataTable signatureTable = MsiDatabaseManager.GetDatabase().FindTable("Signature");

            MsiDataTable drLocatorTable = MsiDatabaseManager.GetDatabase().FindTable("DrLocator");
            MsiDataTable regLocatorTable = MsiDatabaseManager.GetDatabase().FindTable("RegLocator");

            // File must be tested before Directory: a file signature also has a DrLocator row, so
            // testing Directory first would report every file search as a directory search.
            if (IsFileAppSearch(drLocatorTable, signatureTable, signatureValue))
            {
                return AppSearchType.File;
            }
            if (IsDirAppSearch(drLocatorTable, signatureValue))
            {
                return AppSearchType.Directory;
            }
            if (IsRegistryAppSearch(regLocatorTable, signatureValue))
            {
                return AppSearchType.Registry;
            }
            return AppSearchType.Error;
        }

        /// <summary>
        /// A file search needs the signature in both DrLocator and Signature; a DrLocator match
        /// alone counts only as a directory search.
        /// </summary>
        private bool IsFileAppSearch(MsiDataTable drLocatorTable, MsiDataTable signatureTable, string signatureValue)
        {
            return drLocatorTable != null &&
                signatureTable != null &&
                FindRow(drLocatorTable, "Signature_", signatureValue) != null &&
                FindRow(signatureTable, "Signature", signatureValue) != null;
        }

        private bool IsDirAppSearch(MsiDataTable drLocatorTable, string signatureValue)
        {
            return drLocatorTable != null &&
                FindRow(drLocatorTable, "Signature_", signatureValue) != null;
        }

        private bool IsRegistryAppSearch(MsiDataTable regLocatorTable, string signatureValue)
        {
            return regLocatorTable != null &&
                FindRow(regLocatorTable, "Signature_", signatureValue) != null;
        }

        /// <summary>
        /// Returns null without querying when valueToSearch fails IsNotEmpty, so a blank signature
        /// never matches; otherwise returns the single row whose column equals the value.
        /// </summary>
        private MsiDataRow FindRow(MsiDataTable table, string columnToSearch, string valueToSearch)
        {
            if (!valueToSearch.IsNotEmpty())
            {
                return null;
            }
            return table.FindRows().Where(columnToSearch, valueToSearch).GetSingleResult();
        }

        /// <summary>
        /// Writes the property into the registry during install and adds a RegLocator at the same
        /// root, key and name, so a later AppSearch reads the stored value back into the property.
        /// </summary>
        public void CreateRegistryAppSearchForProperty(string propertyName)
        {
            MsiDatabaseUtils.FindOrInitPredefinedTable("Signature");
            MsiDataTable appSearchTable = MsiDatabaseUtils.FindOrInitPredefinedTable(AppSearch);
            MsiDataTable registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
            MsiDataTable componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
            MsiDataTable regLocatorTable = MsiDatabaseUtils.FindOrInitPredefinedTable("RegLocator");
            MsiDataTable installExecSeqTable = MsiDatabaseUtils.FindOrInitPredefinedTable("InstallExecuteSequence");

            // AppSearch must be scheduled for the search to run; the action row is added at
            // sequence 50 only when absent, so repeated calls leave one row.
            MsiDataRow appSearchInstExecSeqRow = installExecSeqTable.FindRows()
                    .Where("Action", AppSearch).GetSingleResult();

            if (appSearchInstExecSeqRow == null)
            {
                appSearchInstExecSeqRow = installExecSeqTable.CreateRow();
                appSearchInstExecSeqRow["Action"].Value = AppSearch;
                appSearchInstExecSeqRow["Sequence"].Value = 50;
                installExecSeqTable.AddRow(appSearchInstExecSeqRow);
            }

            // Each call adds a new AppSearch row with a fresh signature, even for a property that
            // is already searched.
            MsiDataRow appSearchRow = appSearchTable.CreateRow();

            appSearchRow["Property"].Value = propertyName;
            // generate an unique Signature_ key
            int sigLength = appSearchTable.GetColumn("Signature_").Size;
            string signature = MsiDatabaseUtils.GenerateUniqueKey(appSearchTable, "Signature_", DefaultSignatureFkValue);
            appSearchRow["Signature_"].Value = signature;

            appSearchTable.AddRow(appSearchRow);

            // The component is shared by all properties; only the call that creates it also
            // connects it to the main feature.
            MsiDataRow appSearchComponentRow = FindAppSearchComponentForAddProperty(componentTable);
            if (appSearchComponentRow == null)
            {
                appSearchComponentRow = InitAppSearchComponentForAddProperty(componentTable);
                componentTable.AddRow(appSearchComponentRow);
                MsiDatabaseUtils.ConnectComponentToMainFeature(appSearchComponentRow["Component"].ValueAsString());
            }

            MsiDataRow registyRow = registryTable.CreateRow();
            string regKey = MsiDatabaseUtils.GenerateUniqueKey(registryTable, "Registry", AppSearch, "_REG");
            registyRow["Registry"].Value = regKey;
            registyRow["Root"].Value = DefaultRegistryRoot;
            registyRow["Key"].Value = DefaultRegistryKey;
            registyRow["Name"].Value = propertyName;
            // The bracketed name is formatted during install, so the stored value is the
            // property's current value; for property INSTALLDIR the written value is [INSTALLDIR].
            registyRow["Value"].Value = "[" + propertyName + "]";
            registyRow["Component_"].Value = AppSearchPropertyComponentKey;
            registryTable.AddRow(registyRow);

            // Set after the registry row exists so KeyPath names a real Registry key; each call
            // repoints KeyPath to the newest row.
            appSearchComponentRow["Attributes"].Value = RegTypeComponentAttribute;
            appSearchComponentRow["KeyPath"].Value = regKey;

            // Reusing the AppSearch row's signature links the search to this locator; Root, Key
            // and Name mirror the registry row so it reads back what was written.
            MsiDataRow regLocatorRow = regLocatorTable.CreateRow();
            regLocatorRow["Signature_"].Value = signature;
            regLocatorRow["Root"].Value = DefaultRegistryRoot;
            regLocatorRow["Key"].Value = DefaultRegistryKey;
            regLocatorRow["Name"].Value = propertyName;
            regLocatorRow["Type"].Value = DefaultRegLocatorType;
            regLocatorTable.AddRow(regLocatorRow);
        }

        private MsiDataRow FindAppSearchComponentForAddProperty(MsiDataTable componentTable)
        {
            return componentTable.FindRows()
                    .Where("Component", AppSearchPropertyComponentKey).GetSingleResult();
        }

        /// <summary>
        /// Attributes start at zero and KeyPath is left unset here; the caller fills both once the
        /// registry row is made.
        /// </summary>
        private MsiDataRow InitAppSearchComponentForAddProperty(MsiDataTable componentTable)
        {
            MsiDataRow componentRow = componentTable.CreateRow();
            componentRow["Component"].Value = AppSearchPropertyComponentKey;
            componentRow["ComponentId"].Value = MsiDatabaseUtils.GenerateGuid();
            componentRow["Directory_"].Value = "TARGETDIR";
            componentRow["Attributes"].Value = 0;
            return componentRow;
        }

    }

    /// <summary>
    /// Error marks a signature found in no locator table.
    /// </summary>
    public enum AppSearchType
    {
        File,
        Directory,
        Registry,
        Error
    }
}
