/*
 * Edits one row of the MSI Shortcut table for a shortcut editor, keeping each column in a cached
 * field that Init fills from the row. Setters update the field at once, notify bindings, and pass
 * the column write to CommitSimple or ScheduleCommit. Commit later runs everything held in
 * CommitQueue and only then adds the row to the Shortcut table. Whether the shortcut is advertised
 * is derived from the data: Target must name a Feature that FeatureComponents links to the chosen
 * component, whose KeyPath file exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Shared;
using SelraTix.ViewModels;
using MahApps.Metro.IconPacks;

namespace SelraTix.Models
{
    /// <summary>
    /// Wraps the row passed to the base constructor and read back as Row. Other tables are always
    /// looked up at call time through MsiDatabaseManager.GetDatabase() or
    /// MsiDatabaseUtils.FindOrInitPredefinedTable, so results follow the current database contents.
    /// </summary>
    public class ShortcutEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Cached copies of the row's columns. Setters change them immediately, while the row
        /// itself changes only through the commit calls below.
        /// </summary>
        private Icon icon;
        private string shortcut;
        private string componentFk;
        private string name;
        private string target;
        private string location;
        private string workingDir;
        private string arguments;
        private string description;
        private int? showCmd;
        /// <summary>
        /// Not stored in any column. CheckIsShortcutAdvertised recomputes it from target and
        /// componentFk, and the IsAdvertisedShortcut setter can override it.
        /// </summary>
        private bool isAdvertisedShortcut;

        public ShortcutEditorModel(MsiDataRow row) : base(row)
        {
            // Only reads the row; nothing is written back while fields are being filled.
            Init();
        }

        private void Init()
        {
            // GetIcon runs on every Init, so Refresh extracts the icon from the Icon table stream
            // again.
            icon = GetIcon();
            shortcut = Row["Shortcut"].ValueAsString();
            componentFk = Row["Component_"].ValueAsString();
            // The cell text goes through DbFileNameUtils.GetTargetName, so the field can differ
            // from the raw cell. CommitName formats it again when writing.
            name = DbFileNameUtils.GetTargetName(Row["Name"].ValueAsString(), false);
            target = Row["Target"].ValueAsString();
            location = Row["Directory_"].ValueAsString();
            workingDir = Row["WkDir"].ValueAsString();
            arguments = Row["Arguments"].ValueAsString();
            description = Row["Description"].ValueAsString();
            showCmd = Row["ShowCmd"].Value.ToNullableInt();
            // Target is treated as a feature key here. The flag is true only when
            // GetFileForAdvertisedShortcut resolves a File row from target and componentFk.
            isAdvertisedShortcut = CheckIsShortcutAdvertised(target, componentFk);
        }

        public override void Refresh()
        {
            // Cached fields are overwritten from the row. CommitQueue is not touched, so pending
            // writes still run on the next Commit.
            Init();
            // Raised with a null property name so every bound property is reread instead of naming
            // each one.
            OnPropertyChanged(null);
        }

        public void Commit()
        {
            // A row with no key gets one generated from the name. Assigning it through the
            // Shortcut setter also hands the key column to CommitSimple, and this happens before
            // the queue below is run.
            if (shortcut.IsEmpty())
            {
                Shortcut = MsiDatabaseUtils.GenerateUniqueKey(Row.Table, "Shortcut", name);
            }

            // When the database has no Shortcut table yet, the table that owns Row is added and
            // looked up again, so AddRow below has a target.
            var shortcutTable = MsiDatabaseManager.GetDatabase().FindTable(Constants.PredefinedMsiTables.Shortcut);
            if (shortcutTable == null)
            {
                MsiDatabaseManager.GetDatabase().AddTable(Row.Table);
                shortcutTable = MsiDatabaseManager.GetDatabase().FindTable(Constants.PredefinedMsiTables.Shortcut);
            }

            // Queued actions write into Row and may insert Icon, Directory or Component rows. They
            // run before the row is added, so it enters the table with its final values.
            foreach (var item in CommitQueue.Values)
            {
                item();
            }

            // Clearing means a second Commit does not reapply changes that were already written.
            CommitQueue.Clear();

            // AddedToTable keeps the same row from being added twice when Commit is called again
            // after further edits.
            if (!Row.AddedToTable)
            {
                shortcutTable.AddRow(Row);
            }
        }

        public Icon Icon => icon;

        /// <summary>
        /// The field and notification change now, while the row changes only on Commit. A non-empty
        /// fileName becomes the Icon_ key as given. An empty one makes CommitIconChange store the
        /// icon itself as a new Icon row.
        /// </summary>
        public void SetIcon(string fileName, Icon icon)
        {
            this.icon = icon;
            CommitIconChange(fileName, icon);
            OnPropertyChanged(nameof(Icon));
        }

        /// <summary>
        /// No validation or uniqueness check runs here. Commit generates a key only when this is
        /// empty.
        /// </summary>
        public string Shortcut
        {
            get => shortcut;
            set
            {
                shortcut = value;
                CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Shortcut, value);
                OnPropertyChanged(nameof(Shortcut));
            }
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Name is required.")]
        public string Name
        {
            get => name;
            // Routed through SetPropertyWithValidaton, paired with the FieldRequiredValidator
            // declared on the property. The lambda updates the field and schedules the formatted
            // write.
            set => SetPropertyWithValidaton(
                val =>
                {
                    name = val;
                    CommitName(val);
                },
                value,
                nameof(Name));
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Target is required")]
        public string Target
        {
            get => target;
            set => SetPropertyWithValidaton(
                val =>
                {
                    target = val;
                    CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Target, val);

                    // After storing the target, the setter checks whether componentFk still points
                    // to a Component row. If it does not, and it differs from a fresh key built
                    // from the new value with the _C suffix, a generated key is assigned through
                    // ComponentFk, which hands creation of that component to CommitNewComponent.
                    var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component);
                    var shortcutComponent = componentTable
                        ?.Rows.FirstOrDefault(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString() == componentFk);
                    if (componentFk != MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", value, "_C") &&
                        shortcutComponent == null)
                    {
                        ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", val, "_C");
                    }
                    // Recomputed after the component may have changed, treating the new target as
                    // a feature key. Dependent properties are then notified.
                    isAdvertisedShortcut = CheckIsShortcutAdvertised(target, componentFk);
                    OnPropertyChanged(nameof(TargetPath));
                    OnPropertyChanged(nameof(IsAdvertisedShortcut));
                    OnPropertyChanged(nameof(CanAdvertiseShortcut));
                },
                value,
                nameof(Target));
        }

        /// <summary>
        /// Points the shortcut at a file from the directory tree. The validated value is the
        /// feature key of the file's component. If that component belongs to no feature, an
        /// exception is thrown before anything changes.
        /// </summary>
        public void SetTarget(DirectoryTreeNodeFile file)
        {
            string shortcutTo = GetFeatureKeyForComponent(file.ComponentFK);

            if (shortcutTo.IsEmpty())
            {
                throw new AppRuntimeException("Selected File is connected to Component that is not connected to Feature.");
            }

            SetPropertyWithValidaton(
                val =>
                {
                    // Going through ComponentFk re-evaluates the advertised flag and commits the
                    // component link before Target is decided.
                    ComponentFk = file.ComponentFK;

                    var component = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component)
                        ?.Rows.FirstOrDefault(x =>
                            x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString() == ComponentFk);
                    var keyPathFileKey = component[Constants.PredefinedMsiColumns.Component_KeyPath].ValueAsString();

                    // A file other than the component's key path gets a non-advertised Target, the
                    // formatted file reference: a file key of F1 gives [#F1].
                    if (keyPathFileKey != file.FileKey)
                    {
                        string targetising = $"[#{file.FileKey}]";
                        target = targetising;
                        CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Target, targetising);
                    }
                    else
                    {
                        // The key path file gets the feature key as Target, which lets
                        // CheckIsShortcutAdvertised below succeed. Component_ is written
                        // explicitly alongside it.
                        target = val;
                        CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Target, val);
                        CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Component_, file.ComponentFK);
                    }
                    isAdvertisedShortcut = CheckIsShortcutAdvertised(target, componentFk);
                    OnPropertyChanged(nameof(TargetPath));
                    OnPropertyChanged(nameof(IsAdvertisedShortcut));
                    OnPropertyChanged(nameof(CanAdvertiseShortcut));

                    // An empty location defaults to the ProgramMenuFolder node. The display value
                    // is notified here because SetLocation itself notifies only Location.
                    if (location.IsEmpty())
                    {
                        SetLocation(DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName("ProgramMenuFolder"));
                        OnPropertyChanged(nameof(LocationDisplayValue));
                    }

                    // An empty working directory defaults to the component's own Directory_ when
                    // it has one. The display value is refreshed in either case.
                    if (workingDir.IsEmpty())
                    {
                        var dir = component[Constants.PredefinedMsiColumns.Component_Directory_].ValueAsString();
                        if (dir.IsNotEmpty())
                        {
                            SetWorkingDir(DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(dir));
                        }
                        OnPropertyChanged(nameof(WorkingDirDisplayValue));
                    }
                },
                shortcutTo,
                nameof(Target));
        }

        public string TargetPath
        {
            get
            {
                // Advertised targets resolve to the install path of the component's key path file.
                // Otherwise the Target text is parsed as a formatted string by
                // FormattedTypeParsingService.
                if (isAdvertisedShortcut)
                {
                    return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(GetFileForAdvertisedShortcut(target, componentFk));
                }
                else
                {
                    return DependencyManager.Find<FormattedTypeParsingService>().Parse(Target);
                }
            }
        }

        public string Location => location;

        public void SetLocation(DirectoryTreeNode node)
        {
            // The node's Directory key is stored now. CommitDirChange inserts the Directory row
            // and any missing predefined parents at commit time. Validation is reported under
            // LocationDisplayValue, not Location.
            SetPropertyWithValidaton(
                val =>
                {
                    location = node.Directory;
                    CommitDirChange(Constants.PredefinedMsiColumns.Shortcut_Directory_, node);
                    OnPropertyChanged(nameof(Location));
                },
                node.Directory,
                nameof(LocationDisplayValue));
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Location is required.")]
        public string LocationDisplayValue
        {
            get
            {
                // Shows the node's resolved MSI target path when the key is in the directory tree
                // and has one, otherwise the raw key.
                var node = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(Location);
                if (node != null && node.MsiTargetPath.IsNotEmpty())
                {
                    return node.MsiTargetPath;
                }
                return Location;
            }
        }

        public string WorkingDir => workingDir;

        public void SetWorkingDir(DirectoryTreeNode node)
        {
            // Same flow as SetLocation, writing the WkDir column and validating under
            // WorkingDirDisplayValue.
            SetPropertyWithValidaton(
                val =>
                {
                    workingDir = node.Directory;
                    CommitDirChange(Constants.PredefinedMsiColumns.Shortcut_WkDir, node);
                    OnPropertyChanged(nameof(WorkingDir));
                },
                node.Directory,
                nameof(WorkingDirDisplayValue));
        }

        public string WorkingDirDisplayValue
        {
            get
            {
                var node = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(WorkingDir);
                if (node != null && node.MsiTargetPath.IsNotEmpty())
                {
                    return node.MsiTargetPath;
                }
                return WorkingDir;
            }
            set
            {
                // Typed text bypasses the directory tree. It is stored in WkDir as given, with no
                // Directory row inserted, and the getter shows it unchanged unless it matches a
                // node name.
                SetPropertyWithValidaton(
                    val =>
                    {
                        workingDir = value;
                        CommitManualWorkingDirChange(value);
                    },
                    value,
                    nameof(WorkingDirDisplayValue));
            }
        }

        public string Arguments
        {
            get => arguments;
            set
            {
                arguments = value;
                CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Arguments, value);
                OnPropertyChanged(nameof(Arguments));
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Description, value);
                OnPropertyChanged(nameof(Description));
            }
        }

        public int? ShowCmd
        {
            get => showCmd;
            set
            {
                showCmd = value;
                CommitSimple(Constants.PredefinedMsiColumns.Shortcut_ShowCmd, value);
                OnPropertyChanged(nameof(ShowCmd));
            }
        }


        /// <summary>
        /// A non-null view of ShowCmd for binding. Null reads as 0 and writing 0 clears the cell:
        /// setting 0 gives ShowCmd null, setting 3 gives 3. Setting ShowCmd directly does not raise
        /// ShowCmdProxy.
        /// </summary>
        public int ShowCmdProxy
        {
            get => ShowCmd.GetValueOrDefault();
            set
            {
                ShowCmd = value == 0 ? default(int?) : value;
                OnPropertyChanged(nameof(ShowCmdProxy));
            }
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
        public string ComponentFk
        {
            get => componentFk;
            set
            {
                SetPropertyWithValidaton(
                    val =>
                    {
                        // The new key is looked up in the Component table, and its Attributes
                        // value is matched against the ComponentKeyPathGroup lookup config.
                        var existingComponent = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component)
                            ?.Rows.FirstOrDefault(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString() == value);

                        AttributeValue attr = null;
                        if (existingComponent != null)
                        {
                            attr = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue(
                                "ComponentKeyPathGroup",
                                existingComponent[Constants.PredefinedMsiColumns.Component_Attributes].Value.ToNullableInt(),
                                Constants.PredefinedMsiTables.Component,
                                Constants.PredefinedMsiColumns.Component_Attributes
                            );
                        }

                        // Advertising is switched off when the component does not exist or its key
                        // path attribute is anything but 0, including no match (attr null). This
                        // runs before componentFk is replaced, so the IsAdvertisedShortcut setter
                        // resolves any [#fileKey] rewrite against the previous component.
                        if (existingComponent == null || (attr?.Value != 0))
                        {
                            IsAdvertisedShortcut = false;
                            OnPropertyChanged(nameof(IsAdvertisedShortcut));
                        }

                        componentFk = value;
                        // CommitNewComponent reads the componentFk field, so the field must be
                        // assigned first.
                        CommitNewComponent(value);
                        OnPropertyChanged(nameof(CanAdvertiseShortcut));
                    },
                    value,
                    nameof(ComponentFk));
            }
        }

        /// <summary>
        /// Turning advertising on replaces Target with the component's feature key. If no feature
        /// is found, only the flag changes. Turning it off while Target names an existing feature
        /// rewrites Target as "[#fileKey]", the formatted file reference to the component's key
        /// path file, when that file is found.
        /// </summary>
        public bool IsAdvertisedShortcut
        {
            get => isAdvertisedShortcut;
            set
            {
                isAdvertisedShortcut = value;
                if (value)
                {
                    // The flag set above is not re-checked. If no feature is found, it stays true
                    // until Init or a Target change recomputes it.
                    var featureKey = GetFeatureKeyForComponent(componentFk);
                    if (featureKey.IsNotEmpty())
                    {
                        target = featureKey;
                        CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Target, featureKey);
                        OnPropertyChanged(nameof(Target));
                        OnPropertyChanged(nameof(TargetPath));
                    }
                }
                else
                {
                    // Target is read as a feature key. The feature row, the component row and the
                    // key path file must all be found before Target is rewritten.
                    var featureKey = Target;

                    var shortcutProperty = MsiDatabaseManager.GetDatabase()
                        ?.FindTable(Constants.PredefinedMsiTables.Feature)
                        ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Feature_Feature].ValueAsString() == featureKey)
                        .FirstOrDefault();

                    var shortcutComponent = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component)
                        ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString() == componentFk)
                    .FirstOrDefault();

                    var advertisedFile = GetFileForAdvertisedShortcut(featureKey, componentFk);
                    if (shortcutComponent != null && shortcutProperty != null && advertisedFile != null)
                    {
                        var fileKey = advertisedFile[Constants.PredefinedMsiColumns.File_File].ValueAsString();

                        string targetising = $"[#{fileKey}]";
                        target = targetising;
                        CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Target, targetising);
                        OnPropertyChanged(nameof(Target));
                        OnPropertyChanged(nameof(TargetPath));
                    }
                }
                // Raised in both branches, even when Target was left unchanged.
                OnPropertyChanged(nameof(IsAdvertisedShortcut));
            }
        }

        public bool CanAdvertiseShortcut
        {
            get
            {
                // False unless componentFk is set and a feature lists it. After that, true if the
                // component has a KeyPath and its attribute value is 0, if its KeyPath equals
                // Target, or if the shortcut is already advertised. With KeyPath F1 and attribute
                // value 1, the result is still true when Target is F1.
                if (componentFk.IsNotEmpty() && GetFeatureKeyForComponent(componentFk).IsNotEmpty())
                {
                    var component = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component);
                    var existingComponent = component?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString() == componentFk).FirstOrDefault();
                    var attr = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue(
                        "ComponentKeyPathGroup",
                        existingComponent[Constants.PredefinedMsiColumns.Component_Attributes].Value.ToNullableInt(),
                        Constants.PredefinedMsiTables.Component,
                        Constants.PredefinedMsiColumns.Component_Attributes
                    );
                    return ((component?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString().Equals(componentFk) && x[Constants.PredefinedMsiColumns.Component_KeyPath].ValueAsString().IsNotEmpty()).Count() > 0 && attr?.Value == 0) ||
                        (existingComponent[Constants.PredefinedMsiColumns.Component_KeyPath].ValueAsString() == Target || IsAdvertisedShortcut));
                }
                return false;
            }
        }

        /// <summary>
        /// Finds the Icon row whose Name matches Icon_ ignoring case: both sides are lowercased,
        /// then compared ordinally. Returns the first icon extracted from its data stream, or null
        /// when the column is empty, when the table, row or stream is missing, or when extraction
        /// yields nothing.
        /// </summary>
        private Icon GetIcon()
        {
            var iconName = Row[Constants.PredefinedMsiColumns.Shortcut_Icon_].ValueAsString();
            if (iconName.IsNotEmpty())
            {
                var iconTable = MsiDatabaseManager.GetDatabase().FindTable(Constants.PredefinedMsiTables.Icon);
                if (iconTable != null)
                {
                    var iconRow = iconTable.Rows.FirstOrDefault(x =>
                        x[Constants.PredefinedMsiColumns.Icon_Name].ValueAsString().ToLower()
                            .Equals(iconName.ToLower(), StringComparison.Ordinal));
                    if (iconRow != null)
                    {
                        var msiStream = (MsiStream)iconRow[Constants.PredefinedMsiColumns.Icon_Data].Value;
                        if (msiStream != null)
                        {
                            Icon icon = IconExtractor.ExtractIcons(msiStream).FirstOrDefault();
                            // The stream is closed once the icon has been taken from it.
                            msiStream.Close();
                            return icon;
                        }
                    }
                }
            }

            return null;
        }

        private void CommitIconChange(string fileName, Icon selectedIcon)
        {
            // fileName and selectedIcon are captured now and used only when Commit runs the queued
            // action.
            ScheduleCommit(Constants.PredefinedMsiColumns.Shortcut_Icon_,
                () =>
                {
                    var fileNameValue = fileName;
                    // With no file name, the icon is saved into a new Icon row under a unique key
                    // generated from Icon and .ico. That key is what Icon_ receives.
                    if (fileNameValue.IsEmpty())
                    {
                        using (var stream = new MemoryStream())
                        {
                            var iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Icon);
                            selectedIcon.Save(stream);
                            stream.Seek(0, SeekOrigin.Begin);
                            fileNameValue = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", "Icon", ".ico");

                            var row = iconTable.CreateRow();
                            row[Constants.PredefinedMsiColumns.Icon_Name].Value = fileNameValue;
                            row[Constants.PredefinedMsiColumns.Icon_Data].Value = stream;
                            iconTable.AddRow(row);
                        }
                    }

                    Row[Constants.PredefinedMsiColumns.Shortcut_Icon_].Value = fileNameValue;
                }
            );
        }

        private void CommitName(string newValue)
        {
            // Formatting with FormatFileName and a ShortNameGenerator over Row.Table waits until
            // commit, so the name field keeps the unformatted text given to Name.
            ScheduleCommit(Constants.PredefinedMsiColumns.Shortcut_Name,
                () =>
                {
                    Row[Constants.PredefinedMsiColumns.Shortcut_Name].Value =
                        DbFileNameUtils.FormatFileName(
                            newValue,
                            new ShortNameGenerator(
                                Row.Table,
                                Constants.PredefinedMsiColumns.Directory_DefaultDir
                            )
                        );
                }
            );
        }

        private void CommitDirChange(string columnName, DirectoryTreeNode selectedNode)
        {
            // At commit time, makes sure the chosen node's Directory row exists before the column
            // points to it. A missing row is inserted from the node's key, parent and DefaultDir,
            // and then the parent chain is filled with any predefined directories still absent.
            ScheduleCommit(columnName,
                () =>
                {
                    var directoryTable = MsiDatabaseManager.GetDatabase().FindTable(Constants.PredefinedMsiTables.Directory);

                    if (directoryTable?.FindRows().Where(Constants.PredefinedMsiColumns.Directory_Directory, selectedNode.Directory).GetSingleResult() == null)
                    {
                        InsertNewDirectory(
                            directoryTable,
                            selectedNode.Directory,
                            selectedNode.DirectoryParent,
                            selectedNode.DefaultDir
                        );
                        InitPredefinedDirectoryAndParentsIfRequired(directoryTable, selectedNode.DirectoryParent);
                    }

                    // The column gets the key whether or not a row had to be inserted.
                    Row[columnName].Value = selectedNode.Directory;
                }
            );
        }

        private void CommitManualWorkingDirChange(string newValue)
        {
            ScheduleCommit(Constants.PredefinedMsiColumns.Shortcut_WkDir,
                () => { Row[Constants.PredefinedMsiColumns.Shortcut_WkDir].Value = newValue; });
        }

        private MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            // Predefined directory keys keep their DefaultDir as given. Any other key has its
            // DefaultDir formatted with a ShortNameGenerator over this table's Directory column.
            // The row is added to the table before it is returned.
            var row = dirTable.CreateRow();
            row[Constants.PredefinedMsiColumns.Directory_Directory].Value = key;
            row[Constants.PredefinedMsiColumns.Directory_Directory_Parent].Value = parentDir;
            if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
            {
                row[Constants.PredefinedMsiColumns.Directory_DefaultDir].Value =
                    DbFileNameUtils.FormatFileName(defaultDir, new ShortNameGenerator(dirTable, Constants.PredefinedMsiColumns.Directory_Directory));
            }
            else
            {
                row[Constants.PredefinedMsiColumns.Directory_DefaultDir].Value = defaultDir;
            }

            dirTable.AddRow(row);

            return row;
        }

        private void InitPredefinedDirectoryAndParentsIfRequired(MsiDataTable directoryTable, string currentDirectory)
        {
            // Walks up from currentDirectory, inserting each predefined directory missing from the
            // table and moving on to its configured parent. It stops at the first key that exists
            // or is not predefined. If parent P is missing and predefined with parent Q, and Q is
            // present, only P is inserted.
            var dir = directoryTable.FindRows().Where(Constants.PredefinedMsiColumns.Directory_Directory, currentDirectory).GetSingleResult();
            var predefinedDir = PredefinedDirectoryConfig.Default.GetDirectory(currentDirectory);
            while (dir == null && predefinedDir != null)
            {
                InsertNewDirectory(directoryTable, predefinedDir.Directory, predefinedDir.Parent,
                    predefinedDir.DefaultDir);
                currentDirectory = predefinedDir.Parent;
                dir = directoryTable.FindRows().Where(Constants.PredefinedMsiColumns.Directory_Directory, currentDirectory).GetSingleResult();
                predefinedDir = PredefinedDirectoryConfig.Default.GetDirectory(currentDirectory);
            }
        }

        private void CommitNewComponent(string componentKey)
        {
            // An empty key is handed to CommitSimple under the column name Component, and
            // processing continues. The rest runs only when HasColumn succeeds for the Component
            // table name.
            if (componentKey.IsEmpty())
            {
                CommitSimple("Component", componentKey);
            }

            var component = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component);
            if (component != null && component.HasColumn(Constants.PredefinedMsiTables.Component))
            {
                // Looks up by the componentFk field, which the ComponentFk setter assigns before
                // calling here. An existing component needs only the Shortcut link written.
                var existingComponent = component.FindRows().Where(Constants.PredefinedMsiColumns.Component_Component, componentFk).GetSingleResult();

                if (existingComponent != null)
                {
                    CommitSimple(Constants.PredefinedMsiColumns.Shortcut_Component_, componentKey);
                    return;
                }

                // A missing component is created through InsertNewComponent with arguments 0 and
                // null, then linked. Both steps are deferred until Commit.
                Action action = () =>
                {
                    MsiDatabaseUtils.InsertNewComponent(componentKey, 0, null);
                    Row[Constants.PredefinedMsiColumns.Shortcut_Component_].Value = componentKey;
                };
                ScheduleCommit(Constants.PredefinedMsiColumns.Shortcut_Component_, action);
            }
        }

        private bool CheckIsShortcutAdvertised(string featureKey, string componentKey)
        {
            // A shortcut counts as advertised exactly when a key path File row can be resolved.
            var file = GetFileForAdvertisedShortcut(featureKey, componentKey);
            return file != null;
        }

        private MsiDataRow GetFileForAdvertisedShortcut(string featureKey, string componentKey)
        {
            // Follows Feature, then FeatureComponents, then Component, then File, and a miss at
            // any step returns null. Only the first matching component is used, and its KeyPath is
            // looked up as a File key.
            var shortcutProperty = MsiDatabaseManager.GetDatabase()
                ?.FindTable(Constants.PredefinedMsiTables.Feature)
                ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Feature_Feature].ValueAsString().Equals(featureKey));

            if (shortcutProperty != null && shortcutProperty.Count() > 0)
            {
                //If Component is not on target and Component has KeyPath in FeatureComponents => Advertised shortcut
                var featurecomponent = MsiDatabaseManager.GetDatabase()
                    ?.FindTable(Constants.PredefinedMsiTables.FeatureComponents)
                    ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.FeatureComponents_Feature_].ValueAsString().Equals(featureKey)
                        && x[Constants.PredefinedMsiColumns.FeatureComponents_Component_].ValueAsString().Equals(componentKey));

                if (featurecomponent != null && featurecomponent.Count() > 0)
                {
                    var component = MsiDatabaseUtils.FindOrInitPredefinedTable(Constants.PredefinedMsiTables.Component)
                        ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.Component_Component].ValueAsString().Equals(componentKey));

                    if (component != null && component.Count() > 0)
                    {
                        var fileKey = component.First()[Constants.PredefinedMsiColumns.Component_KeyPath].ValueAsString();

                        var file = MsiDatabaseManager.GetDatabase()
                            ?.FindTable(Constants.PredefinedMsiTables.File)
                            ?.Rows.Where(x => x[Constants.PredefinedMsiColumns.File_File].ValueAsString().Equals(fileKey));
                        if (file == null || file.Count() <= 0)
                            return null;

                        return file.First();
                    }
                }
            }

            return null;
        }

        private string GetFeatureKeyForComponent(string componentKey)
        {
            // Collects the features that list this component and counts all FeatureComponents rows
            // of each. It returns the feature with the most components; stable OrderByDescending
            // keeps table order on ties. A component in F1 (3 components) and F2 (5) gives F2.
            // Returns null when either table is missing.
            var featureComponent = MsiDatabaseManager.GetDatabase()?.FindTable(Constants.PredefinedMsiTables.FeatureComponents);
            var feature = MsiDatabaseManager.GetDatabase()?.FindTable(Constants.PredefinedMsiTables.Feature);

            if (featureComponent != null && feature != null)
            {
                var tree = featureComponent?.Rows.Where(x => x[Constants.PredefinedMsiColumns.FeatureComponents_Component_].ValueAsString().Equals(componentKey)).Select(x => x[Constants.PredefinedMsiColumns.FeatureComponents_Feature_].ValueAsString());
                var ordered = featureComponent.Rows.Join(tree, x => x[Constants.PredefinedMsiColumns.FeatureComponents_Feature_].ValueAsString(), y => y, (x, y) => x).GroupBy(x => x[Constants.PredefinedMsiColumns.FeatureComponents_Feature_].ValueAsString()).OrderByDescending(x => x.Count());
                // ordered is empty only when tree is empty, so this returns null for a component
                // in no feature.
                if (ordered.Count() <= 0)
                    return tree.FirstOrDefault();

                return ordered.First().First()[Constants.PredefinedMsiColumns.FeatureComponents_Feature_].ValueAsString();
            }

            return null;
        }
    }
}
