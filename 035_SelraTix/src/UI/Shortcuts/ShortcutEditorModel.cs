/*
 * Backs an editor for one row of the MSI Shortcut table. Init copies the row's columns into
 * fields. Setters change a field, raise change notifications and queue an action under a column or
 * property name, and Commit later runs that queue. Target, ComponentFk and IsAdvertisedShortcut
 * depend on each other through the Component, FeatureComponents, Feature and File tables: a
 * shortcut counts as advertised when its target is a feature key linked to its component and that
 * component's KeyPath names an existing File row. Directory choices can also insert missing
 * Directory rows and their predefined parents when the queue runs.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;

namespace SelraTix.UI.Shortcuts;

public class ShortcutEditorModel : GenericSmartUIEditorModel
{
    private Icon? _icon;
    private string? _shortcut;
    private string? _componentFk;
    private string? _name;
    private string? _target;
    private string? _location;
    private string? _workingDir;
    private string? _arguments;
    private string? _description;
    private int? _showCmd;
    /// <summary>
    /// Cached result of CheckIsShortcutAdvertised. Init, the Target setter and SetTarget recompute
    /// it, and the IsAdvertisedShortcut setter assigns it directly.
    /// </summary>
    private bool _isAdvertisedShortcut;
    /// <summary>
    /// Raised only inside ValidateBeforeSetIcon, so RequiredToSetIcon enforces a non-empty name
    /// only during that check and passes at any other time.
    /// </summary>
    private bool _isValidateBeforeSetIcon;

    /// <summary>
    /// The row may not be in its table yet; Commit adds it when needed.
    /// </summary>
    public ShortcutEditorModel(MsiDataRow row) : base(row)
    {
        Init();
    }
    
    public Icon? Icon => _icon;

    public string? Shortcut
    {
        get => _shortcut;
        set
        {
            _shortcut = value;
            // The row is not touched here; the queued value is applied when Commit runs the queue.
            ScheduleCommit(nameof(Shortcut), value);
            OnPropertyChanged(nameof(Shortcut));
        }
    }

    [PropertyValidator(nameof(Name), Validator = typeof(FieldRequiredValidator), Error = "Name is required.")]
    [PropertyValidator(nameof(Name), Validator = typeof(RequiredToSetIcon), Error = "Name is required to set an icon.")]
    public string? Name
    {
        get => _name;
        set
        {
            // An unchanged name skips validation and queuing. string.Equals also treats two nulls
            // as equal.
            if (string.Equals(_name, value))
            {
                return;
            }       
            SetPropertyWithValidaton(val =>
            {
                _name = val;
                // The stored file-name form is built at commit time by CommitName, not here.
                CommitName(val!);
            },value);
            
        }    
    }
    
    [PropertyValidator(nameof(Target), Validator = typeof(FieldRequiredValidator), Error = "Target is required")]
    public string? Target
    {
        get => _target;
        set
        {
            SetPropertyWithValidaton(val =>
            {
                _target = val;
                ScheduleCommit(nameof(Target), val);
                // The component row is looked up by the current key, before any new key is
                // assigned.
                var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
                var row = table?.Rows.Where(x => x["Component"].ValueAsString() == _componentFk).FirstOrDefault();
                var newComponentFk = MsiDatabaseUtils.GenerateUniqueKey(table, MsiTables.Component, value, "_C");
                // A new component key, built by GenerateUniqueKey from the target and "_C", is
                // assigned only when the current key matches no Component row. Going through the
                // ComponentFk setter also queues insertion of that component.
                if (_componentFk != newComponentFk  && row == null) ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(table, MsiTables.Component, val, "_C");
                // Recomputed after a possible component change, because advertised status depends
                // on both the target and the component.
                _isAdvertisedShortcut = CheckIsShortcutAdvertised(_target, _componentFk);
                // TargetPath and CanAdvertiseShortcut are computed, so their listeners are
                // notified explicitly.
                OnPropertyChanged(nameof(TargetPath));
                OnPropertyChanged(nameof(IsAdvertisedShortcut));
                OnPropertyChanged(nameof(CanAdvertiseShortcut));
            },value);
        }
    }
    
    public string? TargetPath
    {
        // For an advertised shortcut the target holds a feature key, so the path is taken from the
        // component's key-path file in the directory tree. Otherwise the target text, which may
        // hold references such as [#fileKey], is parsed by FormattedTypeParsingService.
        get
        {
            if (_isAdvertisedShortcut)
            {
               var file = GetFileForAdvertisedShortcut(_target!, _componentFk!);
               return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(file);
            }
            return DependencyManager.Find<FormattedTypeParsingService>().Parse(Target!);
        }
    }
    public string? Location => _location;
    
    [PropertyValidator(nameof(LocationDisplayValue), Validator = typeof(FieldRequiredValidator), Error = "Location is required.")]
    public string? LocationDisplayValue
    {
        get
        {
            // Shows the resolved target path when the tree has a node for the Directory key and
            // that path is non-empty. Otherwise the raw key is shown, for example a key with no
            // tree node appears as stored.
            var dirNode = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(Location!);
            return dirNode != null && dirNode.MsiTargetPath.IsNotEmpty() ? dirNode.MsiTargetPath : Location;
        }
    }
    public string? WorkingDir => _workingDir;
    public string? WorkingDirDisplayValue
    {
        get
        {
            var dirNode = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(WorkingDir!);
            return dirNode != null && dirNode.MsiTargetPath.IsNotEmpty() ? dirNode.MsiTargetPath : WorkingDir;
        }
        set
        {
            // Typed text is stored as the WkDir value as is, without inserting Directory rows,
            // unlike SetWorkingDir.
            SetPropertyWithValidaton(val =>
            {
                _workingDir = value;
                CommitManualWorkingDirChange(value!);
            }, value);
        }
    }    
    public string? Arguments
    {
        get => _arguments;
        set
        {
            _arguments = value;
            ScheduleCommit(nameof(Arguments), value);
            OnPropertyChanged(nameof(Arguments));
        }
    }
    public string? Description
    {
        get => _description;
        set
        {
            _description = value;
            ScheduleCommit(nameof(Description), value);
            OnPropertyChanged(nameof(Description));
        }
    } 
    
    public int? ShowCmd
    {
        get => _showCmd;
        set
        {
            _showCmd = value;
            ScheduleCommit(nameof(ShowCmd), value);
            OnPropertyChanged(nameof(ShowCmd));
        }
    }

    /// <summary>
    /// Integer view of ShowCmd for controls that can't hold null: null reads as 0, and writing 0
    /// stores null. For example, setting 3 stores 3, while setting 0 clears the column.
    /// </summary>
    public int ShowCmdProxy
    {
        get => ShowCmd ?? 0;
        set
        {
            ShowCmd = value == 0 ? null : value;
            OnPropertyChanged(nameof(ShowCmdProxy));
        }
    }

    [PropertyValidator(nameof(ComponentFk), Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
    public string? ComponentFk
    {
        get => _componentFk;
        set
        {
            SetPropertyWithValidaton(val =>
            {
                // Validates and then checks the chosen component's key-path attribute through the
                // ComponentKeyPathGroup lookup.
                var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
                var row = table?.Rows.Where(x => x["Component"].ValueAsString() == value).FirstOrDefault();
                var config = DependencyManager.Find<CellValueLookupConfig>();
                AttributeValue? keyPath = null;
                if (row != null)
                {
                    keyPath = config.FindSingleAttributeForGroupAndValue("ComponentKeyPathGroup",
                        row["Attributes"].Value.ToNullableInt(), MsiTables.Component, "Attributes");
                }
                // A missing component, or an attribute value other than 0, turns advertising off.
                // A lookup that finds nothing also lands here, because a null value is unequal to
                // 0. Turning it off may rewrite the target from a feature key to a file reference.
                if (row == null || keyPath?.Value != 0)
                {
                    IsAdvertisedShortcut = false;
                    OnPropertyChanged(nameof(IsAdvertisedShortcut));
                }
                
               
                // Assigned before CommitNewComponent because that method looks up the component by
                // this field, not by its argument.
                _componentFk = value;
                CommitNewComponent(value!);

                OnPropertyChanged(nameof(CanAdvertiseShortcut));
            }, value);
        }
    }

    public bool IsAdvertisedShortcut
    {
        get => _isAdvertisedShortcut;
        set
        {
            // Switching on replaces the target with the best feature for the component. If no
            // feature is found, the flag is still set and the target stays unchanged.
            _isAdvertisedShortcut = value;
            if (value)
            {
                var featureKey = GetFeatureKeyForComponent(_componentFk!);
                if (featureKey.IsNotEmpty())
                {
                    _target = featureKey;
                    ScheduleCommit(nameof(Target), featureKey);
                    OnPropertyChanged(nameof(Target));
                    OnPropertyChanged(nameof(TargetPath));
                }
            }
            else
            {
                // Switching off works only when the current target is an existing Feature key and
                // the component exists. The target then becomes a [#key] reference to the
                // component's key-path file.
                var featureKey = Target!;
                var feature = MsiDatabaseManager.GetDatabase()?.FindTable(MsiTables.Feature)?.Rows.Where(x => x["Feature"].ValueAsString() == featureKey).FirstOrDefault();
                var component = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTables.Component)?.Rows.Where(x => x["Component"].ValueAsString() == _componentFk).FirstOrDefault();
                if (component != null && feature != null)
                {
                    var file = GetFileForAdvertisedShortcut(featureKey, _componentFk!);
                    // With no file, the setter returns before the IsAdvertisedShortcut
                    // notification below.
                    if (file == null) return;
                    var fileKey = file["File"].ValueAsString();
                    var newTarget = $"[#{fileKey}]";
                    _target = newTarget;
                    ScheduleCommit(nameof(Target), newTarget);
                    OnPropertyChanged(nameof(Target));
                    OnPropertyChanged(nameof(TargetPath));
                }
            }
            OnPropertyChanged(nameof(IsAdvertisedShortcut));
        }
    }
    
    public bool CanAdvertiseShortcut
    {
        get
        {
            // The component must have a linked feature; otherwise the result is false.
            if (_componentFk.IsNotEmpty() && GetFeatureKeyForComponent(_componentFk!).IsNotEmpty())
            {
                var table = MsiDatabaseManager.GetDatabase()?.FindTable(MsiTables.Component);
                if (table == null)
                {
                    return false;
                }
                var component = table?.FindRows().Where(MsiTables.Component, _componentFk).GetSingleResult();
                if (component == null) return false;
                var config = DependencyManager.Find<CellValueLookupConfig>();
                var keyPath = config.FindSingleAttributeForGroupAndValue("ComponentKeyPathGroup",
                    component["Attributes"].Value.ToNullableInt(), MsiTables.Component, "Attributes");
                // Allowed when the component has a non-empty KeyPath and its key-path attribute
                // value is 0, when its KeyPath equals the target text, or when the shortcut is
                // already advertised.
                return (table != null && table.Rows.Where(x => x[MsiTables.Component].ValueAsString().Equals(_componentFk) 
                                                                && x["KeyPath"].ValueAsString().IsNotEmpty()).Count() > 0 && keyPath?.Value == 0)
                       || component["KeyPath"].ValueAsString() == Target || IsAdvertisedShortcut;
            }
            return false;
        }
    }
    
    public override void Refresh()
    {
       Init();
       // Passes a null name, the INotifyPropertyChanged convention for all properties having
       // changed.
       OnPropertyChanged(null);
    }
    
    private Icon? GetIcon()
    {
        // Missing pieces (no Icon_ value, no Icon table, no matching row or no stream in Data) all
        // give null.
        var iconName =  Row["Icon_"].ValueAsString();
        if (iconName.IsNotEmpty())
        {
            var iconsTable = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.Icon);
            if (iconsTable != null)
            {
                // Both names are lowercased before the ordinal compare, so the match ignores case.
                var icon = iconsTable.Rows.Where(
                        x => x["Name"].ValueAsString().ToLower().Equals(iconName.ToLower(), StringComparison.Ordinal))
                    .FirstOrDefault();

                if (icon != null)
                {
                    if (icon["Data"].Value is MsiStream stream)
                    {
                        var extractedIcon = IconExtractor.ExtractIcons(stream).FirstOrDefault();
                        // Only the first extracted icon is kept, and the stream is closed before
                        // returning.
                        stream.Close();
                        return extractedIcon;
                    }
                }
            }
        }
        return null;
    }

    private void CommitIconChange(Icon? selectedIcon)
    {
        // Runs at commit: a new Icon row takes a unique name made from Name with spaces removed
        // (UniqueColumnValueGenerator with ".exe"), its Data is set from the icon stream, and
        // Icon_ points at it. Name must be non-null by then; ValidateBeforeSetIcon checks it
        // through RequiredToSetIcon.
        ScheduleCommit("Icon_", () =>
        {
            var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
            var generator = new UniqueColumnValueGenerator(table, "Name", ".exe", true);
            var iconName = Name.Replace(" ", string.Empty);
            iconName = generator.GenerateUniqueFor(Name.Replace(" ", string.Empty));
            using (var memStream = IconExtractor.IconToStream(selectedIcon))
            {
                var iconRow = table!.CreateRow();
                iconRow["Name"].Value = iconName;
                iconRow["Data"].Value = memStream;
                table!.AddRow(iconRow);
            }
            Row["Icon_"].Value = iconName;
        });
    }
    
    private void CommitName(string newValue)
    {
       
        // At commit, the name is formatted by DbFileNameUtils with a ShortNameGenerator over the
        // row's table. Init reverses this with GetTargetName.
        ScheduleCommit(MsiTables.Shortcut_Name, ()=>
        {
            var newName = DbFileNameUtils.FormatFileName(newValue, new ShortNameGenerator(Row.Table,MsiTables.Directory_DefaultDir));
            // A row already in its table is updated through CascadeActionViewModel.UpdateAsync
            // instead of a direct write. A new row just gets the value.
            if (Row.AddedToTable)
            {
                DependencyManager.Find<CascadeActionViewModel>()
                    .UpdateAsync(Row[MsiTables.Shortcut_Name],newName);
                return;
            }
            
            Row[MsiTables.Shortcut_Name].Value = newName;
        });      
    }
    
    private void CommitDirChange(string columnName, DirectoryTreeNode selectedNode)
    {
        ScheduleCommit(columnName, () => {

            var dirTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTables.Directory);
            // A Directory key with no row is inserted first, then any missing predefined ancestors
            // of its parent are inserted.
            if (dirTable.FindRows().Where(MsiTables.Directory, selectedNode.Directory).GetSingleResult() == null)
            {
                InsertNewDirectory(dirTable, selectedNode.Directory, selectedNode.DirectoryParent, selectedNode.DefaultDir);
                InitPredefinedDirectoryAndParentsIfRequired(dirTable, selectedNode.DirectoryParent!);
            }

            // Only the Directory column of a row already in the table goes through
            // CascadeActionViewModel. WkDir and new rows are written directly.
            if (MsiTables.Shortcut_Directory.Equals(columnName) && Row.AddedToTable)
            {
                DependencyManager.Find<CascadeActionViewModel>()
                    .UpdateAsync(Row[columnName],selectedNode.Directory);
                return;
            }
            
            Row[columnName].Value = selectedNode.Directory;
        });       
    }
    
    private void CommitManualWorkingDirChange(string newValue)
    {
        ScheduleCommit(MsiTables.Shortcut_WkDir, () =>
        {
            // Unlike CommitDirChange, no Directory row is created for the typed value.
            Row[MsiTables.Shortcut_WkDir].Value = newValue;
        });
    }
    
    
    private MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
    {
        var newRow = dirTable.CreateRow();
        newRow[MsiTables.Directory_Directory].Value = key;
        newRow[MsiTables.Directory_DirectoryParent].Value = parentDir;
        // Predefined directory keys keep DefaultDir as given. Other keys get it formatted by
        // DbFileNameUtils with a short-name generator over the Directory table.
        if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
        {
            newRow[MsiTables.Directory_DefaultDir].Value = DbFileNameUtils
                .FormatFileName(defaultDir, new ShortNameGenerator(dirTable,MsiTables.Directory));
        }
        else
        {
            newRow[MsiTables.Directory_DefaultDir].Value = defaultDir;
        }
        dirTable!.AddRow(newRow);

        return newRow;
    }

    private void InitPredefinedDirectoryAndParentsIfRequired(MsiDataTable directoryTable, string currentDirectory)
    {
        // Walks up from currentDirectory while the key has no row and PredefinedDirectoryConfig
        // knows it, inserting each one and moving to its parent. It stops at the first key that
        // already exists or isn't predefined. For example, if a predefined folder and its
        // predefined parent are both missing, both are inserted and the walk stops at the first
        // existing ancestor.
        var currentRow = directoryTable.FindRows().Where(MsiTables.Directory, currentDirectory).GetSingleResult();
        var configDir = PredefinedDirectoryConfig.Default.GetDirectory(currentDirectory);
        while (currentRow == null && configDir != null)
        {
            InsertNewDirectory(directoryTable, configDir.Directory, configDir.Parent!, configDir.DefaultDir!);
            currentDirectory = configDir.Parent!;
            currentRow = directoryTable.FindRows().Where(MsiTables.Directory, currentDirectory).GetSingleResult();
            configDir = PredefinedDirectoryConfig.Default.GetDirectory(currentDirectory);
        }
    }
    
    

    
    private void CommitNewComponent(string componentKey)
    {
        // An empty key is also queued under the Component name before the lookup below runs.
        if (componentKey.IsEmpty())
        {
            ScheduleCommit(MsiTables.Component, componentKey);
        }

        var table = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTables.Component);
        if (table != null && table.HasColumn(MsiTables.Component))
        {
            // The lookup uses _componentFk, which the ComponentFk setter has already set to
            // componentKey.
            var component = table.FindRows().Where(MsiTables.Component, _componentFk).GetSingleResult();
            if (component != null)
            {
                // An existing component only needs the Shortcut's Component column queued.
                ScheduleCommit(MsiTables.Shortcut_Component, componentKey);
                return;
            }

            // An unknown key queues an action that inserts a Component row via
            // InsertNewComponent(componentKey, 0, null) and then sets the column. Both branches
            // queue under Shortcut_Component.
            Action commitAction = () => {
                MsiDatabaseUtils.InsertNewComponent(componentKey, 0, null);
                Row[MsiTables.Shortcut_Component].Value = componentKey;
            };

            ScheduleCommit(MsiTables.Shortcut_Component, commitAction);
        }
    }

    
    
    private MsiDataRow? GetFileForAdvertisedShortcut(string featureKey, string componentKey)
    {
        // Returns the File row named by the component's KeyPath, but only when featureKey is an
        // existing Feature, a FeatureComponents row links that feature to the component, and the
        // component exists. A missing table or link gives null. A target such as [#file] matches
        // no Feature row, so it never counts as advertised.
        var feature = MsiDatabaseManager.GetDatabase()?.FindTable("Feature")?.Rows.Where(x => x["Feature"].ValueAsString().Equals(featureKey));
        if (feature != null && feature.Count() > 0)
        {
            var featureComponents = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.FeatureComponents)?.Rows
                .Where(x => x["Feature_"].ValueAsString().Equals(featureKey) && x["Component_"].ValueAsString().Equals(componentKey));
            if (featureComponents != null && featureComponents.Count() > 0)
            {
                var component = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.Component)?.Rows
                    .Where(x => x["Component"].ValueAsString().Equals(componentKey));
                if (component != null && component.Count() > 0)
                {
                    var fileKey = component.First()["KeyPath"].ValueAsString();
                    var files = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.File)?.Rows
                    .Where(x => x["File"].ValueAsString().Equals(fileKey));
                    if (files == null || files.Count() <= 0) return null;
                    return files.First();
                    
                }
            }
        }
        return null;
    }
    
    private bool CheckIsShortcutAdvertised(string featureKey, string componentKey)
    {
        var file = GetFileForAdvertisedShortcut(featureKey, componentKey);
        return file != null;
    }

    private string? GetFeatureKeyForComponent(string componentKey)
    {
        // With no FeatureComponents table the result is null.
        var featureComponents = MsiDatabaseManager.GetDatabase()?.FindTable(MsiTables.FeatureComponents);
        if (featureComponents != null)
        {
            var featureKeys = featureComponents?.Rows.Where(x => x[MsiTables.FeatureComponents_Component].ValueAsString().Equals(componentKey))
                .Select(x => x[MsiTables.FeatureComponents_Feature].ValueAsString());
            
            // Ranks every feature linked to the component by its number of FeatureComponents rows
            // in the whole table. For example, if the component is in A (5 rows) and B (2 rows), A
            // is returned. Ties keep the order of first appearance in the table, because GroupBy
            // and OrderByDescending both preserve order.
            var featureGroups = featureComponents.Rows
                .Join(featureKeys, x => x[MsiTables.FeatureComponents_Feature].ValueAsString(), y => y, (x, y) => x)
                .GroupBy(x => x[MsiTables.FeatureComponents_Feature].ValueAsString())
                .OrderByDescending(x => x.Count());

            if (featureGroups.Count() > 0)
            {
                return featureGroups.First().First()[MsiTables.FeatureComponents_Feature].ValueAsString();
            }

            // Reached only when no feature is linked, so this returns null.
            return featureKeys.FirstOrDefault();
        }
        return null;
    }
    
    private void Init()
    {
        _icon = GetIcon();
        _shortcut = Row[MsiTables.Shortcut_Shortcut].ValueAsString();
        _componentFk = Row[MsiTables.Shortcut_Component].ValueAsString();
        // The row stores the name in file-name form, and GetTargetName extracts the part shown for
        // editing.
        _name = DbFileNameUtils.GetTargetName(Row[MsiTables.Shortcut_Name].ValueAsString());
        _target = Row[MsiTables.Shortcut_Target].ValueAsString();
        _location = Row[MsiTables.Shortcut_Directory].ValueAsString();
        _workingDir = Row[MsiTables.Shortcut_WkDir].ValueAsString();
        _arguments = Row[MsiTables.Shortcut_Arguments].ValueAsString();
        _description = Row[MsiTables.Shortcut_Description].ValueAsString();
        var showCmdValue = Row[MsiTables.Shortcut_ShowCmd].Value;
        // An empty or null ShowCmd loads as 0.
        _showCmd = showCmdValue != null && showCmdValue.ToString().IsNotEmpty() ? Convert.ToInt32(showCmdValue) : 0;
        // Computed last because it needs both _target and _componentFk loaded above.
        _isAdvertisedShortcut = CheckIsShortcutAdvertised(_target!, _componentFk!);
    }
    
    private class RequiredToSetIcon : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object? objectToValidate)
        {
            // The sender must be a ShortcutEditorModel, as the cast requires. Outside
            // ValidateBeforeSetIcon this validator always passes.
            if (!((ShortcutEditorModel)sender)._isValidateBeforeSetIcon) return true;
            if (objectToValidate.IsNotEmpty()) return true;
            return false;
        }
    }
    
    public void Commit()
    {
        // A missing Shortcut key is generated from the name first. Its setter queues the key, so
        // the loop below applies it.
        if (_shortcut.IsEmpty())
        {
            Shortcut = MsiDatabaseUtils.GenerateUniqueKey(Row.Table, MsiTables.Shortcut,_name);
        }
        
        var table = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.Shortcut);
        // If the database has no Shortcut table, the row's own table is added, so the AddRow at
        // the end has a target.
        if (table == null)
        {
            MsiDatabaseManager.GetDatabase()!.AddTable(Row.Table);
            table = MsiDatabaseManager.GetDatabase()!.FindTable(MsiTables.Shortcut);
        }
        // Queued actions write into Row and may add rows to other tables. Clearing afterwards
        // keeps a second Commit from replaying them.
        foreach (var commitAction in CommitQueue.Values)
        {
            commitAction.Invoke();
        }

        CommitQueue.Clear();
        
        // The row is added last, after every queued value has been written into it.
        if (!Row.AddedToTable)
        {
            table!.AddRow(Row);
        }
    }
    
    public void SetTarget(DirectoryTreeNodeFile file)
    {
        // Throws before changing anything when the file's component is in no feature.
        var featureKey = GetFeatureKeyForComponent(file.ComponentFK);
        if (featureKey.IsEmpty()) throw new AppRuntimeException("Selected File is connected to Component that is not connected to Feature.");
        SetPropertyWithValidaton(val =>
        {
            ComponentFk = file.ComponentFK;
            var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
            var row = table?.Rows.Where(x => x["Component"].ValueAsString() == ComponentFk).FirstOrDefault();
            // When the file is not the component's key path, the target becomes a [#FileKey]
            // reference. When it is, the target becomes val, the feature key passed below, which
            // makes the shortcut advertised.
            if (row[MsiTables.Component_KeyPath].ValueAsString() != file.FileKey)
            {
                var newTarget = $"[#{file.FileKey}]";
                _target = newTarget;
                ScheduleCommit(MsiTables.Shortcut_Target, newTarget);
            }
            else
            {
                _target = val;
                ScheduleCommit(MsiTables.Shortcut_Target, val);
                ScheduleCommit(MsiTables.Shortcut_Component, file.ComponentFK);
            }
            _isAdvertisedShortcut = CheckIsShortcutAdvertised(_target!, _componentFk!);
            OnPropertyChanged(nameof(TargetPath));
            OnPropertyChanged(nameof(IsAdvertisedShortcut));
            OnPropertyChanged(nameof(CanAdvertiseShortcut));

            // An empty Location defaults to ProgramMenuFolder.
            if (string.IsNullOrEmpty(Location))
            {
                SetLocation(DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName("ProgramMenuFolder"));
                OnPropertyChanged(nameof(LocationDisplayValue));
            }

            // An empty WorkingDir defaults to the component's directory when it has one.
            if (string.IsNullOrEmpty(WorkingDir))
            {
                var dir = row[MsiTables.Component_Directory].ValueAsString();
                if (dir.IsNotEmpty())
                {
                    SetWorkingDir(DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetNodeByDirName(dir));
                }
                OnPropertyChanged(nameof(WorkingDirDisplayValue));
            }
                

        }, featureKey, nameof(Target));
        
    }
    
    public void SetWorkingDir(DirectoryTreeNode node)
    {
        // The field stores the Directory key, the commit may insert missing Directory rows, and
        // validation is reported against WorkingDirDisplayValue, the property the view shows.
        SetPropertyWithValidaton(val =>
        {
            _workingDir = node.Directory;
            CommitDirChange(MsiTables.Shortcut_WkDir, node);
            OnPropertyChanged(nameof(WorkingDir));
        }, node.Directory, nameof(WorkingDirDisplayValue));
    }
    
    public void SetLocation(DirectoryTreeNode node)
    {
        // Same as SetWorkingDir, but for the Directory column, with validation reported on
        // LocationDisplayValue.
        SetPropertyWithValidaton(val =>
        {
            _location = node.Directory;
            CommitDirChange(MsiTables.Shortcut_Directory, node);
            OnPropertyChanged(nameof(Location));
        }, node.Directory, nameof(LocationDisplayValue));
    }

    public void ValidateBeforeSetIcon()
    {
        try
        {
            // The flag turns on RequiredToSetIcon only for this check, and finally resets it even
            // if validation throws.
            _isValidateBeforeSetIcon =  true;
            ValidateProperty(nameof(Name));
        }
        finally
        {
            _isValidateBeforeSetIcon = false;
        }
    }
    
    public void SetIcon(string fileName, Icon icon)
    {
        // The icon shows at once; the Icon row and the Icon_ value are written only when Commit
        // runs the queue.
        _icon = icon;
        CommitIconChange(icon);
        OnPropertyChanged(nameof(Icon));
    }
}
