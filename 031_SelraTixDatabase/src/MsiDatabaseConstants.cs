/*
 * Holds the string, integer and enum values that the database code uses to address Windows
 * Installer tables, columns, properties, registry roots and summary-information fields, so each
 * name is spelled in one place. Plain constants carry the names. Read-only dictionaries, lists and
 * sets are built from those constants to turn stored codes into display text or to group related
 * names for membership tests. Several constants share one value under different names, and the
 * nested static classes repeat column names grouped by table. The collections are static readonly
 * fields initialised when the class is first used; readonly fixes the reference, not the contents
 * of a HashSet or dictionary.
 */
namespace SelraTix.Database;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SelraTix.Commons;

/// <summary>
/// Represents a set of constants for working with MSI database
/// </summary>
public static class MsiDatabaseConstants
{
    /// <summary>
    /// A single space character, not an empty string.
    /// </summary>
    public const string BlankString = " ";
    public const string BracketsLeft = "[";
    public const string BracketsRight = "]";
    public const string Dot = ".";
    public const string Error = "<Error>";
    public const string Recursive = "<Recursive>";
    /// <summary>
    /// Separates the short and long forms in DefaultDir and FileName values, as in PROGRA~1|Program
    /// Files, where the part before the bar is the 8.3 name.
    /// </summary>
    public const string ShortLongPathDelimiter = "|";
    /// <summary>
    /// The tilde that marks a generated 8.3 short name, such as the ~1 in PROGRA~1.
    /// </summary>
    public const string ShorPathTilde = "~";

    // Used to separate directories when creating a directory name.
    public const string DirectoryDelimiter = "\\";
    /// <summary>
    /// Text forms of true and false, "1" and "0", for values kept as strings.
    /// </summary>
    public const string StringTrue = "1";
    public const string StringFalse = "0";
    #region Table Names
    /// <summary>
    /// Windows Installer table and column names are case-sensitive, so these spellings must match
    /// exactly when they are used in queries.
    /// </summary>
    public const string ComponentTable = "Component";
    public const string DirectoryTable = "Directory";
    public const string FileTable = "File";
    public const string PropertyTable = "Property";
    public const string CreateFolderTable = "CreateFolder";
    public const string FeatureTable = "Feature";
    public const string FeatureComponentTable = "FeatureComponents";
    /// <summary>
    /// An alias with the same value as FeatureComponentTable, so both names refer to the
    /// FeatureComponents table.
    /// </summary>
    public const string FeatureComponentsTable = FeatureComponentTable;
    public const string MediaTable = "Media";
    public const string MsiFileHashTable = "MsiFileHash";
    public const string IconTable = "Icon";
    public const string ShortcutTable = "Shortcut";
    public const string EnvironmentTable = "Environment";
    public const string ModuleSignatureTable = "ModuleSignature";
    public const string CustomActionTable = "CustomAction";
    public const string BinaryTable = "Binary";
    public const string InstallExecuteSequenceTable = "InstallExecuteSequence";
    public const string AppSearchTable = "AppSearch";
    public const string SignatureTable = "Signature";
    public const string DrLocatorTable = "DrLocator";
    public const string RegLocatorTable = "RegLocator";
    public const string RemoveRegistryTable = "RemoveRegistry";
    public const string ExtensionTable = "Extension";
    public const string ProgIdTable = "ProgId";
    public const string VerbTable = "Verb";
    public const string IniFileTable = "IniFile";
    public const string FontTable = "Font";
    public const string MIMETable = "MIME";
    public const string RemoveFileTable = "RemoveFile";
    public const string ODBCDataSourceTable = "ODBCDataSource";
    public const string ODBCSourceAttributeTable = "ODBCSourceAttribute";
    public const string ODBCDriverTable = "ODBCDriver";
    public const string ODBCAttributeTable = "ODBCAttribute";
    public const string MsiLockPermissionsExTable = "MsiLockPermissionsEx";
    public const string MsiEmbeddedUITable = "MsiEmbeddedUI";
    public const string MPPackageDependenciesTable = "MP_PackageDependencies";
    public const string MPPromptAppsAfterInstallTable = "MP_PromptAppsAfterInstall";
    // System Tables
    public const string TablesTable = "_Tables";
    public const string ColumnsTable = "_Columns";
    public const string StoragesTable = "_Storages";
    public const string StreamsTable = "_Streams";
    public const string ValidationTable = "_Validation";
    public const string TransformViewTable = "_TransformView";
    #endregion
    #region Column Names
    /// <summary>
    /// A trailing underscore marks a foreign key into the table of that name, so Component_ holds a
    /// key of the Component table while Component is that table's own key column.
    /// </summary>
    public const string PropertyColumn = "Property";
    public const string ValueColumn = "Value";
    public const string ComponentColumn = "Component";
    public const string ComponentIdColumn = "ComponentId";
    public const string ComponentFKColumn = "Component_";
    public const string DirectoryColumn = "Directory";
    public const string DirectoryFKColumn = "Directory_";
    /// <summary>
    /// Directory_Parent points back into the Directory table itself, which is how directory rows
    /// form a tree.
    /// </summary>
    public const string DirectoryParentColumn = "Directory_Parent";
    /// <summary>
    /// DefaultDir values may hold a short and a long name joined by ShortLongPathDelimiter.
    /// </summary>
    public const string DefaultDirColumn = "DefaultDir";
    public const string FileColumn = "File";
    public const string FileFKColumn = "File_";
    public const string FileNameColumn = "FileName";
    public const string KeyPathColumn = "KeyPath";
    public const string FileSizeColumn = "FileSize";
    /// <summary>
    /// FileVersionColumn and ModuleVersionColumn both hold "Version", and FileLanguageColumn and
    /// ModuleLanguageColumn both hold "Language"; the names only tell which table the caller means.
    /// </summary>
    public const string FileVersionColumn = "Version";
    public const string FileLanguageColumn = "Language";
    /// <summary>
    /// AttributesColumn and UpgradeAttributesColumn share the value "Attributes".
    /// </summary>
    public const string AttributesColumn = "Attributes";
    public const string SequenceColumn = "Sequence";
    public const string FeatureColumn = "Feature";
    public const string FeatureFKColumn = "Feature_";
    public const string FeatureParentColumn = "Feature_Parent";
    public const string TitleColumn = "Title";
    public const string DescriptionColumn = "Description";
    public const string DisplayColumn = "Display";
    public const string LevelColumn = "Level";
    public const string DiskIdColumn = "DiskId";
    public const string LastSequenceColumn = "LastSequence";
    public const string CabinetColumn = "Cabinet";
    public const string NameColumn = "Name";
    public const string NamePatternColumn = "NamePattern";
    public const string DisplayNameColumn = "DisplayName";
    public const string DataColumn = "Data";
    public const string OptionsColumns = "Options";
    /// <summary>
    /// The four HashPart columns of MsiFileHash together hold a file's 128-bit hash, split into
    /// four 32-bit integers.
    /// </summary>
    public const string HashPart1Column = "HashPart1";
    public const string HashPart2Column = "HashPart2";
    public const string HashPart3Column = "HashPart3";
    public const string HashPart4Column = "HashPart4";
    public const string ShortcutColumn = "Shortcut";
    public const string IconFKColumn = "Icon_";
    public const string TargetColumn = "Target";
    public const string WkDirColumn = "WkDir";
    public const string ArgumentsColumn = "Arguments";
    public const string ShowCmdColumn = "ShowCmd";
    public const string EnvironmentColumn = "Environment";
    public const string ModuleIDColumn = "ModuleID";
    public const string ModuleLanguageColumn = "Language";
    public const string ModuleVersionColumn = "Version";
    public const string ActionColumn = "Action";
    public const string TypeColumn = "Type";
    public const string SourceColumn = "Source";
    public const string ExtendedTypeColumn = "ExtendedType";
    public const string ConditionColumn = "Condition";
    public const string SignatureColumn = "Signature";
    public const string SignatureFkColumn = "Signature_";
    public const string ServiceInstallColumn = "ServiceInstall";
    public const string PathColumn = "Path";
    public const string DepthColumn = "Depth";
    public const string MinVersionColumn = "MinVersion";
    public const string MaxVersionColumn = "MaxVersion";
    public const string MinSizeColumn = "MinSize";
    public const string MaxSizeColumn = "MaxSize";
    public const string MinDateColumn = "MinDate";
    public const string MaxDateColumn = "MaxDate";
    public const string LanguagesColumn = "Languages";
    public const string RemoveRegistryColumn = "RemoveRegistry";
    public const string ExtensionColumn = "Extension";
    public const string ProgIdFKColumn = "ProgId_";
    public const string ProgIDParentColumn = "ProgId_Parent";
    public const string MIMEFKColumn = "MIME_";
    public const string ExtensionFKColumn = "Extension_";
    public const string VerbColumn = "Verb";
    public const string CommandColumn = "Command";
    public const string ArgumentColumn = "Argument";
    public const string ProgIdColumn = "ProgId";
    public const string IconIndexColumn = "IconIndex";
    public const string IniFileColumn = "IniFile";
    public const string DirPropertyColumn = "DirProperty";
    public const string SectionColumn = "Section";
    public const string TableColumn = "Table";
    public const string ContentTypeColumn = "ContentType";
    public const string CLSIDColumn = "CLSID";
    public const string ClassFKColumn = "Class_";
    public const string FileKeyColumn = "FileKey";
    public const string InstallModeColumn = "InstallMode";
    public const string DataSourceColumn = "DataSource";
    public const string DriverDescriptionColumn = "DriverDescription";
    public const string RegistrationColumn = "Registration";
    public const string DriverColumn = "Driver";
    public const string FileSetupFKColumn = "File_Setup";
    public const string DataSourceFKColumn = "DataSource_";
    public const string AttributeColumn = "Attribute";
    public const string DriverFKColumn = "Driver_";
    public const string LockObjectColumn = "LockObject";
    public const string SDDLTextColumn = "SDDLText";
    /// <summary>
    /// The key columns of MsiLockPermissionsEx and MsiEmbeddedUI have the same names as their
    /// tables.
    /// </summary>
    public const string MsiLockPermissionsExColumn = "MsiLockPermissionsEx";

    public const string MsiEmbeddedUIColumn = "MsiEmbeddedUI";
    public const string MessageFilterColumn = "MessageFilter";
    public const string DetectionScriptColumn = "DetectionScript";
    public const string InstallScriptColumn = "InstallScript";
    public const string OrderingColumn = "Ordering";
    #endregion
    /// <summary>
    /// Standard action names for sequence tables; AppSearchAction has the same text as
    /// AppSearchTable, so only the query it goes into tells them apart.
    /// </summary>
    public const string AppSearchAction = "AppSearch";
    public const string LaunchConditionsAction = "LaunchConditions";
    public const string RegistryTable = "Registry";
    public const string RegistryColumn = "Registry";
    public const string RootColumn = "Root";
    public const string KeyColumn = "Key";
    /// <summary>
    /// One backslash, which separates subkeys in a registry key path such as Software\Vendor.
    /// </summary>
    public const string RegistryDelimiter = "\\";
    /// <summary>
    /// A Registry row whose Name is + alone, with no value, makes Windows Installer create the key
    /// on install.
    /// </summary>
    public const string RegistryCreateName = "+";
    /// <summary>
    /// These are separate bits of the Component table's Attributes column and are combined with |:
    /// a component whose key path is a registry entry in the 64-bit view has 4 | 256 = 260.
    /// </summary>
    public const int RegistryKeyPathAttribute = 4;
    /// <summary>
    /// 32 is 0x20, a different bit from 4 and 256, so testing it with &amp; does not collide with
    /// them.
    /// </summary>
    public const int ODBCDataSourceKeyPathAttribute = 32;
    public const int RegistryX64Attribute = 256;

    #region Upgrade
    public const string UpgradeTable = "Upgrade";
    /// <summary>
    /// VersionMin and VersionMax are column names of the Upgrade table, even though these constant
    /// names lack the Column suffix.
    /// </summary>
    public const string UpgradeVersionMin = "VersionMin";
    public const string UpgradeVersionMax = "VersionMax";
    public const string UpgradeCodeColumn = "UpgradeCode";
    public const string UpgradeAttributesColumn = "Attributes";
    public const string UpgradeActionPropertyColumn = "ActionProperty";
    /// <summary>
    /// Each member is a separate bit of the Upgrade table's Attributes column and can be combined
    /// with |: MigrateFeatures with VersionMinInclusive gives 0x0001 | 0x0100 = 0x0101, which is
    /// 257.
    /// </summary>
    [Flags]
    public enum UpgradeAttributes
    {
        UpgradeAttributeMigrateFeaturesValue = 0x0001,
        UpgradeAttributeDetectOnlyValue = 0x0002,
        UpgradeAttributeIgnoreRemoveFailureValue = 0x0004,
        UpgradeAttributeVersionMinInclusiveValue = 0x0100,
        UpgradeAttributeVersionMaxInclusiveValue = 0x0200,
        UpgradeAttributeLanguagesExclusiveValue = 0x0400,

        // Windows Installer's msidbUpgradeAttributes names, as the editor (035) uses them.
        msidbUpgradeAttributesMigrateFeatures = UpgradeAttributeMigrateFeaturesValue,
        /// <summary>
        /// Each of these names is an alias with the same number as a member above, so a bitwise
        /// test or HasFlag gives the same result with either name; which name Enum.ToString prints
        /// for a shared value is not defined.
        /// </summary>
        msidbUpgradeAttributesOnlyDetect = UpgradeAttributeDetectOnlyValue,
        msidbUpgradeAttributesIgnoreRemoveFailure = UpgradeAttributeIgnoreRemoveFailureValue,
        msidbUpgradeAttributesVersionMinInclusive = UpgradeAttributeVersionMinInclusiveValue,
        msidbUpgradeAttributesVersionMaxInclusive = UpgradeAttributeVersionMaxInclusiveValue,
        msidbUpgradeAttributesLanguagesExclusive = UpgradeAttributeLanguagesExclusiveValue
    }
    #endregion

    #region ServiceInstall
    // Service Install
    public const string ServiceInstallTable = "ServiceInstall";
    /// <summary>
    /// ServiceNameColumn, ServiceDisplayNameColumn, ServiceDescriptionColumn and
    /// ServiceArgumentsColumn hold the same text as NameColumn, DisplayNameColumn,
    /// DescriptionColumn and ArgumentsColumn; the Service prefix only names the table meant.
    /// </summary>
    public const string ServiceNameColumn = "Name";
    public const string ServiceDisplayNameColumn = "DisplayName";
    public const string ServiceDescriptionColumn = "Description";
    public const string ServiceArgumentsColumn = "Arguments";
    public const string ServiceStartNameColumn = "StartName";
    public const string ServicePasswordColumn = "Password";
    public const string ServiceLoadOrderGroupColumn = "LoadOrderGroup";
    public const string ServiceDependenciesColumn = "Dependencies";
    public const string ServiceStartTypeColumn = "StartType";
    public const string ServiceErrorControlColumn = "ErrorControl";
    public const string ServiceTypeColumn = "ServiceType";
    public const string ServiceControlTable = "ServiceControl";
    public const string ServiceControlColumn = "ServiceControl";
    /// <summary>
    /// The Event column of ServiceControl holds ServiceControlEventTypes bits, and Wait sits beside
    /// it in the same table.
    /// </summary>
    public const string EventColumn = "Event";
    public const string WaitColumn = "Wait";

    // Service Start Type
    [Flags]
    public enum ServiceStartTypes
    {
        /// <summary>
        /// The numbers are the values stored in ServiceInstall.StartType: 2 for automatic start, 3
        /// for start on demand and 4 for disabled.
        /// </summary>
        ServiceStartTypeAutoStart = 0x00000002,
        ServiceStartTypeDemandStart = 0x00000003,
        ServiceStartTypeDisabled = 0x00000004,

        // Names used by the builder (004).
        AutoStart = ServiceStartTypeAutoStart,
        /// <summary>
        /// These short names repeat the numbers above, so a value read back as 3 may print as
        /// either DemandStart or ServiceStartTypeDemandStart.
        /// </summary>
        DemandStart = ServiceStartTypeDemandStart,
        Disabled = ServiceStartTypeDisabled
    }
    // Service Error Type
    [Flags]
    public enum ServiceErrorControlTypes
    {
        /// <summary>
        /// Ignore is zero, so for any value HasFlag(Ignore) returns true; compare ErrorControl
        /// values with == rather than HasFlag.
        /// </summary>
        ServiceErrorControlIgnore=0x00000000,
        ServiceErrorControlNormal=0x00000001,
        ServiceErrorControlCritical=0x00000003,

        // Names used by the builder (004).
        Ignore = ServiceErrorControlIgnore,
        NormalLogging = ServiceErrorControlNormal,
        CriticalLogging = ServiceErrorControlCritical
    }
    // Service Service Type
    [Flags]
    public enum ServiceTypes
    {
        /// <summary>
        /// Own process is 0x10 and shared process 0x20, and the interactive bit 0x100 is added to
        /// one of them, so an interactive own-process service stores 0x110, which is 272.
        /// </summary>
        ServiceTypeOwnProcess=0x00000010,
        ServiceTypeShareProcess=0x00000020,
        ServiceTypeInteractive=0x00000100,

        // Names used by the builder (004) and the two service editors of 035.
        None = 0,
        OwnProcess = ServiceTypeOwnProcess,
        ShareProcess = ServiceTypeShareProcess,
        InteractiveProcess = ServiceTypeInteractive,
        Interactive = ServiceTypeInteractive,
        /// <summary>
        /// OWN_PROCESS, SHARE_PROCESS and INTERACTIVE are further aliases, so up to three names
        /// share each number; parse and compare by value.
        /// </summary>
        OWN_PROCESS = ServiceTypeOwnProcess,
        SHARE_PROCESS = ServiceTypeShareProcess,
        INTERACTIVE = ServiceTypeInteractive
    }
    [Flags]
    public enum ServiceControlEventTypes
    {
        /// <summary>
        /// Bits of ServiceControl.Event: 1, 2 and 8 act on install, and the same bits moved four
        /// places left, 0x10, 0x20 and 0x80, act on uninstall; stopping the service at both install
        /// and uninstall is 0x02 | 0x20 = 0x22, which is 34.
        /// </summary>
        ServiceControlEventStart=0x00000001,
        ServiceControlEventStop=0x00000002,
        ServiceControlEventDelete=0x00000008,
        ServiceControlEventUninstallStart=0x00000010,
        ServiceControlEventUninstallStop=0x00000020,
        ServiceControlEventUninstallDelete=0x00000080,

        // Names used by the builder (004) and the service control editor of 035.
        Start = ServiceControlEventStart,
        UninstallStop = ServiceControlEventUninstallStop,
        UninstallDelete = ServiceControlEventUninstallDelete,
        /// <summary>
        /// StartOnInstall repeats Start's value, and StopOnUninstall and DeleteOnUninstall repeat
        /// UninstallStop and UninstallDelete.
        /// </summary>
        StartOnInstall = ServiceControlEventStart,
        StopOnInstall = ServiceControlEventStop,
        DeleteOnInstall = ServiceControlEventDelete,
        StartOnUninstall = ServiceControlEventUninstallStart,
        StopOnUninstall = ServiceControlEventUninstallStop,
        DeleteOnUninstall = ServiceControlEventUninstallDelete
    }

    /// <summary>
    /// ServiceInstall.StartType values under the names the editor (035) uses.
    /// </summary>
    public enum ServiceStartType
    {
        /// <summary>
        /// Each member takes its number from ServiceStartTypes, so casting between the two enums
        /// keeps the stored value: Manual becomes 3, the same as ServiceStartTypeDemandStart.
        /// </summary>
        Automatic = ServiceStartTypes.ServiceStartTypeAutoStart,
        Manual = ServiceStartTypes.ServiceStartTypeDemandStart,
        Disabled = ServiceStartTypes.ServiceStartTypeDisabled
    }

    /// <summary>
    /// ServiceInstall.ErrorControl values under the names the editor (035) uses.
    /// </summary>
    public enum ServiceErrorControl
    {
        /// <summary>
        /// Each member takes its number from ServiceErrorControlTypes, so a cast keeps the stored
        /// value: Critical becomes 3.
        /// </summary>
        Ignore = ServiceErrorControlTypes.ServiceErrorControlIgnore,
        Normal = ServiceErrorControlTypes.ServiceErrorControlNormal,
        Critical = ServiceErrorControlTypes.ServiceErrorControlCritical
    }
    #endregion

    #region Properties
    /// <summary>
    /// These are keys of the Property table; MsiDatabaseManager.NewDatabase writes fresh GUIDs
    /// under ProductCode and UpgradeCode through InstallPackage.Property.
    /// </summary>
    public const string ProductName = "ProductName";
    public const string ProductVersion = "ProductVersion";
    public const string Manufacturer = "Manufacturer";
    public const string ProductCode = "ProductCode";
    public const string ProductLanguage = "ProductLanguage";
    /// <summary>
    /// The UpgradeCode property and UpgradeCodeColumn share the text "UpgradeCode"; one is a
    /// property name, the other a column of the Upgrade table.
    /// </summary>
    public const string UpgradeCode = "UpgradeCode";
    /// <summary>
    /// Names in all capitals are public properties and can be set from the command line; the ARP
    /// ones shape the product's entry in the installed programs list.
    /// </summary>
    public const string ARPSYSTEMCOMPONENT = "ARPSYSTEMCOMPONENT";
    public const string ARPNOMODIFY = "ARPNOMODIFY";
    public const string ARPNOREPAIR = "ARPNOREPAIR";
    public const string ARPNOREMOVE = "ARPNOREMOVE";
    public const string ARPCONTACT = "ARPCONTACT";
    public const string ARPHELPTELEPHONE = "ARPHELPTELEPHONE";
    public const string ARPHELPLINK = "ARPHELPLINK";
    public const string ARPURLUPDATEINFO = "ARPURLUPDATEINFO";
    public const string ARPURLINFOABOUT = "ARPURLINFOABOUT";
    public const string ALLUSERS = "ALLUSERS";
    public const string ARPPRODUCTICON = "ARPPRODUCTICON";
    /// <summary>
    /// SecureCustomProperties holds a semicolon-separated list of public properties that may pass
    /// into the elevated part of an install.
    /// </summary>
    public const string SecureCustomProperties = "SecureCustomProperties";

    // Predefined Properties
    public const string TargetDir = "TARGETDIR"; // Abstract Root for all the other folders
    public const string InstallDir = "INSTALLDIR";
    public const string ProgramFilesFolder = "ProgramFilesFolder";
    public const string CommonFilesFolder = "CommonFilesFolder";
    /// <summary>
    /// The three 64-bit folder properties here, ProgramFiles64Folder, CommonFiles64Folder and
    /// System64Folder, are the members of X64Folders.
    /// </summary>
    public const string ProgramFiles64Folder = "ProgramFiles64Folder";
    public const string CommonFiles64Folder = "CommonFiles64Folder";
    public const string WindowsVolume = "WindowsVolume";
    public const string TempFolder = "TempFolder";
    public const string WindowsFolder = "WindowsFolder";
    public const string FontsFolder = "FontsFolder";
    public const string SystemFolder = "SystemFolder";
    public const string System16Folder = "System16Folder";
    public const string System64Folder = "System64Folder";
    public const string StartMenuFolder = "StartMenuFolder";
    public const string ProgramMenuFolder = "ProgramMenuFolder";
    public const string StartupFolder = "StartupFolder";
    public const string DesktopFolder = "DesktopFolder";
    public const string FavoritesFolder = "FavoritesFolder";
    public const string PersonalFolder = "PersonalFolder";
    public const string MyPicturesFolder = "MyPicturesFolder";
    public const string TemplateFolder = "TemplateFolder";
    public const string SendToFolder = "SendToFolder";
    public const string AdminToolsFolder = "AdminToolsFolder";
    public const string AppDataFolder = "AppDataFolder";
    public const string CommonAppDataFolder = "CommonAppDataFolder";
    public const string NetHoodFolder = "NetHoodFolder";
    public const string RecentFolder = "RecentFolder";
    public const string PrintHoodFolder = "PrintHoodFolder";
    public const string LocalAppDataFolder = "LocalAppDataFolder";
    public const string PublicDocumentsFolder = "PublicDocumentsFolder";
    public const string WindowsLibrariesFolder = "WindowsLibrariesFolder";
    public const string WWWROOT = "WWWROOT";
    #endregion
    #region Formatting
    /// <summary>
    /// These prefixes go inside square brackets in formatted text, so BracketsLeft +
    /// FileKeyFormattedPrefix + key + BracketsRight gives [#key]. Windows Installer then resolves
    /// [#key] to the file's full path, [!key] to its short path, [$key] to the component's
    /// directory and [%NAME] to an environment variable.
    /// </summary>
    public const string FileKeyFormattedPrefix = "#";
    public const string ShortFileKeyFormattedPrefix = "!";
    public const string ComponentKeyFormattedPrefix = "$";
    public const string EnvVarFormattedPrefix = "%";
    /// <summary>
    /// In an Environment table name, a leading * marks a system variable rather than a per-user
    /// one.
    /// </summary>
    public const string EnvVarIsSysTypePrefix = "*";
    #endregion

    #region Suffix
    /// <summary>
    /// Suffixes are appended to a base key, so a base of App with ComponentSuffix gives App_C, and
    /// with RegistrySuffix gives App_REG.
    /// </summary>
    public const string ComponentSuffix = "_C";
    public const string RegistrySuffix = "_REG";
    public const string DirectorySuffix = "_dir";
    public const string ShortcutSuffix = "_S";
    public const string IniFileSuffix = "_INI";
    public const string EnvVarKeySuffix = "_E";
    public const string ServiceInstallSuffix = "_SI";
    public const string ServiceControlSuffix = "_SC";
    public const string ODBCDriverSuffix = "_ODBCDriver";
    public const string ODBCDataSourceSuffix = "_ODBC";
    public const string PermissionSuffix = "_Permissions";
    
    /// <summary>
    /// Default keys end in _1, the first number of a series.
    /// </summary>
    public const string DefaultRegistryKey = "Reg_1";
    public const string DefaultRemoveRegistryKey = "RemoveRegistry_1";
    public const string DefaultRemoveFileKey = "RemoveFile_1";
    #endregion

    #region Windows Installer Format and Properties
    /// <summary>
    /// The extensions include their leading dot.
    /// </summary>
    public const string ShortcutExtension = ".lnk";
    public const string IniFileExtension = ".ini";

    public const string ShortcutTargetProperty = "SHORTCUTTARGET";
    public const string ShortcutWkDirProperty = "SHORTCUTWKDIR";
    /// <summary>
    /// Platform strings as written in the Template summary property, which puts the platform before
    /// a semicolon and the language IDs after it; Intel64 is the Itanium value, not x64.
    /// </summary>
    public const string ArmPlatform = "Arm";
    public const string Arm64Platform = "Arm64";
    public const string IntelPlatform = "Intel";
    public const string Intel64Platform = "Intel64";
    public const string X64Platform = "x64";
    /// <summary>
    /// Values of the IniFile table's Action column; there is no constant for 2.
    /// </summary>
    public const int IniFileActionCreateOrUpdate = 0;
    public const int IniFileActionCreateOnly = 1;
    /// <summary>
    /// This holds the create-or-append action, which the IniFileActions map lists under the
    /// literal 3.
    /// </summary>
    public const int IniFileActionCreateOrAppend = 3;
    /// <summary>
    /// The leading \x0005 character is part of each stream name, so comparing against
    /// SummaryInformation without it does not match.
    /// </summary>
    public const string SummaryInformationPrimaryKey = "\x0005SummaryInformation";
    public const string DigitalSignaturePrimaryKey = "\x0005DigitalSignature";
    public const string MsiDigitalSignatureExPrimaryKey = "\x0005MsiDigitalSignatureEx";
    #endregion

    /// <summary>
    /// Membership tests use the default case-sensitive comparer; _Validation is not a member, so it
    /// is not treated as one of these tables.
    /// </summary>
    public static readonly HashSet<string> SystemTables = new(
        new[]
        {
            ColumnsTable,
            TablesTable,
            StreamsTable,
            StoragesTable,
            TransformViewTable
        });

    /// <summary>
    /// The ReadOnlyCollection wraps an array that nothing else refers to, so the three names cannot
    /// be changed through this list.
    /// </summary>
    public static readonly IList<string> TargetPathTables = new ReadOnlyCollection<string>(
        new[] {
            ComponentTable,
            DirectoryTable,
            FileTable
        });

    // Security Level Values Summary
    public static readonly ReadOnlyDictionary<int, string> SecuritySummaryInfo = new(new Dictionary<int, string>
    {
        { 0, "No restriction" },
        { 2, "Read-only recommended" },
        { 4, "Read-only enforced" }
    });

    // Requires Elevated Privileges Summary
    public static readonly ReadOnlyDictionary<bool, string> RequiresElevatedPrivilegesOptionsSummaryInfo = new(new Dictionary<bool, string>
    {
        { true, "Required" },
        { false, "Not Required" }
    });

    // Image Type Summary Values Detail
    public static readonly ReadOnlyDictionary<int, string> ImageTypeSummaryInfo = new(
        new Dictionary<int, string>
        {
            { 0, "Original source using long file names." },
            { 1, "Original source using short file names." },
            { 2, "Compressed source files using long file names." },
            { 3, "Compressed source files using short file names." },
            { 4, "Administrative image using long file names." },
            { 5, "Administrative image using short file names." }
        });

    /// <summary>
    /// 2 and 3 are the keys whose ImageTypeSummaryInfo text says compressed; both have the 2 bit
    /// set, and 3 also has the 1 bit, meaning short file names.
    /// </summary>
    public static readonly IReadOnlyCollection<int> ComporessedImageType =
        new List<int>(new[] { 2, 3 }).AsReadOnly();

    // Platform Values Detail
    public static readonly IReadOnlyDictionary<string, string> PlatformSummaryInfo = new ReadOnlyDictionary<string, string>(
        new Dictionary<string, string>
        {
            { IntelPlatform, "32-bit" },
            { X64Platform, "64-bit" },
            { Intel64Platform, "Itanium" },
            { ArmPlatform, "Arm" },
            { Arm64Platform, "Arm64" }
        });


    /// <summary>
    /// The platform values of the summary information Template property, as a list for choosers.
    /// </summary>
    public static readonly IList<string> PlatformSmummaryInfo = new ReadOnlyCollection<string>(
        new[] { IntelPlatform, X64Platform, Intel64Platform, ArmPlatform, Arm64Platform });

    // Schema Values Summary
    public static readonly IList<int> SchemaSummaryInfo = new ReadOnlyCollection<int>(
        new[] { 200, 300, 301, 400, 405, 500 });

    /// <summary>
    /// This set and the two after it use the default case-sensitive comparer, so a folder key must
    /// match exactly: WindowsFolder is found, windowsfolder is not.
    /// </summary>
    public static readonly HashSet<string> SystemFolders = new(new[]
    {
        System16Folder,
        SystemFolder,
        System64Folder
    });

    public static readonly HashSet<string> X64Folders = new(
        new[]
        {
            System64Folder,
            ProgramFiles64Folder,
            CommonFiles64Folder
        });

    public static readonly HashSet<string> SharedDllCountFolders = new(
        new[]
        {
            WindowsFolder,
            CommonFilesFolder,
            CommonFiles64Folder
        });

    /// <summary>
    /// Entries are lower case with a leading dot, and the comparer is case-sensitive, so an
    /// extension such as .EXE has to be lowered before the lookup finds it.
    /// </summary>
    public static readonly HashSet<string> SingleComponentFileExtensions = new(
        new[]
        {
            ".exe",
            ".dll",
            ".ocx",
            ".hlp",
            ".chm",
            ".tlb",
            ".ini",
        });
    // Envirnment Variable Prefix Types
    public static readonly string EnvVarOnInstallCreateOrUpdatePrefix = "=";
    /// <summary>
    /// Prefixes of an Environment table name: = creates or updates, + creates only if absent, !
    /// removes on install, and - removes on uninstall; several may stand before one name.
    /// </summary>
    public static readonly string EnvVarOnInstallCreateIfDoesNotExistPrefix = "+";
    /// <summary>
    /// ! is also ShortFileKeyFormattedPrefix and + is also RegistryCreateName; the meaning depends
    /// on whether the text is an Environment name, a formatted value or a Registry name.
    /// </summary>
    public static readonly string EnvVarOnInstallRemovePrefix = "!";

    /// <summary>
    /// Maps each on-install prefix to the text shown for it.
    /// </summary>
    public static readonly IDictionary<string, string> EnvVarOnInstallPrefixes = new SafeKeyAccessDictionary<string, string>
    {
        [EnvVarOnInstallCreateOrUpdatePrefix] = "Create or update",
        [EnvVarOnInstallCreateIfDoesNotExistPrefix] = "Create if does not exist",
        [EnvVarOnInstallRemovePrefix] = "Remove"
    };

    public static readonly string EnvVarOnUninstallRemovePrefix = "-";
    /// <summary>
    /// With no - prefix the variable is left in place on uninstall, which is why the keep choice
    /// adds no characters.
    /// </summary>
    public static readonly string EnvVarOnUninstallKeepPrefix = string.Empty;

    /// <summary>
    /// Maps the uninstall prefixes, including the empty keep prefix, to their display text.
    /// </summary>
    public static readonly IDictionary<string, string> EnvVarOnUninstallPrefixes = new SafeKeyAccessDictionary<string, string>
    {
        [EnvVarOnUninstallRemovePrefix] = "Remove",
        [EnvVarOnUninstallKeepPrefix] = "Leave"
    };

    /// <summary>
    /// No [~] marker in the value means the new value replaces the current one.
    /// </summary>
    public static readonly string EnvVarReplaceValue = string.Empty;
    /// <summary>
    /// [~] in an Environment value stands for the variable's current value, so a value of
    /// [~];C:\Tools keeps the old value and appends C:\Tools, while C:\Tools;[~] puts C:\Tools in
    /// front.
    /// </summary>
    public static readonly string EnvVarAppendAtEndValue = "[~];";
    public static readonly string EnvVarInsertInFrontValue = ";[~]";

    /// <summary>
    /// Maps each value fragment to the text shown for that kind of change.
    /// </summary>
    public static readonly IDictionary<string, string> EnvVarReplacementTypes = new SafeKeyAccessDictionary<string, string>
    {
        [EnvVarReplaceValue] = "Replace current value",
        [EnvVarAppendAtEndValue] = "Append at end of current value",
        [EnvVarInsertInFrontValue] = "Insert at beginning of current value"
    };

    /// <summary>
    /// Lists the five one-character name prefixes, including * from the Formatting region, and
    /// leaves out the empty keep prefix; any string StartsWith an empty string, so with it every
    /// name would seem to carry a prefix.
    /// </summary>
    public static readonly IReadOnlyList<string> EnvVarPrefixes =
        new List<string> { 
            EnvVarOnInstallCreateOrUpdatePrefix,
            EnvVarOnInstallCreateIfDoesNotExistPrefix,
            EnvVarOnUninstallRemovePrefix,
            EnvVarOnInstallRemovePrefix,
            EnvVarIsSysTypePrefix }.AsReadOnly();

    /// <summary>
    /// Full hive names to their usual abbreviations; the same result follows from
    /// RegRootToMsiRegRoot and then RegRootValuesShort.
    /// </summary>
    public static readonly IDictionary<string, string> RegComponentNames = new SafeKeyAccessDictionary<string, string>
    {
        ["HKEY_CLASSES_ROOT"] = "HKCR",
        ["HKEY_CURRENT_USER"] = "HKCU",
        ["HKEY_LOCAL_MACHINE"] = "HKLM",
        ["HKEY_USERS"] = "HKU"
    };

    /// <summary>
    /// Keys are the strings "0" to "3", not integers, so a numeric Root has to be turned into text
    /// before the lookup; only these four roots are keys.
    /// </summary>
    public static readonly SafeKeyAccessDictionary<string, string> MsiRegRootToRegRoot = new()
    {
        ["0"] = "HKEY_CLASSES_ROOT",
        ["1"] = "HKEY_CURRENT_USER",
        ["2"] = "HKEY_LOCAL_MACHINE",
        ["3"] = "HKEY_USERS",
    };

    /// <summary>
    /// Built with StringComparer.OrdinalIgnoreCase, so hkey_local_machine maps to "2" just as
    /// HKEY_LOCAL_MACHINE does.
    /// </summary>
    public static readonly SafeKeyAccessDictionary<string, string> RegRootToMsiRegRoot =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["HKEY_CLASSES_ROOT"] = "0",
            ["HKEY_CURRENT_USER"] = "1",
            ["HKEY_LOCAL_MACHINE"] = "2",
            ["HKEY_USERS"] = "3",
        };

    /// <summary>
    /// Goes from a stored Root value to the short name, for example "2" to HKLM.
    /// </summary>
    public static readonly SafeKeyAccessDictionary<string, string> RegRootValuesShort = new()
    {
        ["0"] = "HKCR",
        ["1"] = "HKCU",
        ["2"] = "HKLM",
        ["3"] = "HKU"
    };

    /// <summary>
    /// Keys are 0, 1 and 3; the ReadOnlyDictionary indexer throws KeyNotFoundException for 2 or any
    /// other value, so use TryGetValue on values read from a database.
    /// </summary>
    public static readonly ReadOnlyDictionary<int, string> IniFileActions = new(
        new Dictionary<int, string>
        {
            { IniFileActionCreateOrUpdate, "Create or update an entry." },
            { IniFileActionCreateOnly, "Create an entry if it does not already exist." },
            { 3, "Create or append comma-separated." }
        });

    /// <summary>
    /// Keys 0 and 1 of the ODBC Registration column; other values throw from the indexer as they do
    /// in IniFileActions.
    /// </summary>
    public static readonly ReadOnlyDictionary<int, string> ODBCRegistrationTypes = new(
        new Dictionary<int, string>
        {
            { 0, "Per machine." },
            { 1, "Per user." }
        });

    #region Column names by table, as the builder (004) uses them
    /// <summary>
    /// The nested classes repeat column names grouped by table; values match the top-level
    /// constants, with FK columns named here without their underscore.
    /// </summary>
    public static class AppSearchColumns
    {
        public const string Property = "Property";
        public const string Signature = "Signature_";
    }

    public static class ComponentColumns
    {
        public const string Component = "Component";
        public const string ComponentId = "ComponentId";
        /// <summary>
        /// ComponentColumns.Directory is "Directory_", the foreign key, equal to DirectoryFKColumn
        /// and not to DirectoryColumn.
        /// </summary>
        public const string Directory = "Directory_";
        public const string Attributes = "Attributes";
        public const string Condition = "Condition";
        public const string KeyPath = "KeyPath";
    }

    public static class DirectoryColumns
    {
        public const string Directory = "Directory";
        public const string DirectoryParent = "Directory_Parent";
        public const string DefaultDir = "DefaultDir";
    }

    public static class DrLocatorColumns
    {
        public const string Signature = "Signature_";
        public const string Parent = "Parent";
        public const string Path = "Path";
        public const string Depth = "Depth";
    }

    public static class FeatureComponentsColumns
    {
        public const string Feature = "Feature_";
        public const string Component = "Component_";
    }

    public static class FileColumns
    {
        public const string File = "File";
        /// <summary>
        /// FileColumns.Component is "Component_", the foreign key to the Component table.
        /// </summary>
        public const string Component = "Component_";
        public const string FileName = "FileName";
    }

    public static class InstallExecuteSequenceColumns
    {
        public const string Action = "Action";
        public const string Condition = "Condition";
        public const string Sequence = "Sequence";
    }

    public static class RegLocatorColumns
    {
        /// <summary>
        /// Signature_ here and in DrLocatorColumns links the row to a Signature table key.
        /// </summary>
        public const string Signature = "Signature_";
        public const string Root = "Root";
        public const string Key = "Key";
        public const string Name = "Name";
        public const string Type = "Type";
    }

    public static class RegistryColumns
    {
        public const string Registry = "Registry";
        public const string Root = "Root";
        public const string Key = "Key";
        public const string Name = "Name";
        public const string Value = "Value";
        public const string Component = "Component_";
    }

    public static class SignatureColumns
    {
        public const string Signature = "Signature";
        public const string FileName = "FileName";
    }
    #endregion
}
