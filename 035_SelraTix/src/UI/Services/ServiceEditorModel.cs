/*
 * Edits one row of the MSI ServiceInstall-style table: each property reads or writes a named
 * column of the wrapped Row and raises change notification, so the view binds directly to the row.
 * Start type and error control are exposed as three mutually exclusive booleans per column, while
 * the service type is a set of independent bit flags. ServiceFile derives a display path by
 * following Component_ to the Component table, its KeyPath to the File table, and then through the
 * file editor's directory tree. SetTarget, called after the user picks a file, binds the row to
 * that file's component, schedules a new component when needed, and caches the resulting path.
 */
#region

using System;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

#endregion

namespace SelraTix.UI.Services;

public class ServiceEditorModel : GenericSmartUIEditorModel
{
    /// <summary>
    /// addNewMode decides whether ServiceFile may return the path cached by SetTarget instead of
    /// resolving it from the database.
    /// </summary>
    public ServiceEditorModel(MsiDataRow row, bool addNewMode) : base(row)
    {
        AddNewMode = addNewMode;
    }

    private bool AddNewMode { get; set; }

    [PropertyValidator(nameof(ServiceFile), Validator = typeof(FieldRequiredValidator), Error = "Service File must be selected.")]
    public object ServiceFile
    {
        get
        {
            // In add-new mode a picked file wins, because a component scheduled by SetTarget does
            // not exist in the database until commit.
            if (AddNewMode && AddNewServiceFile.IsNotEmpty())
                return AddNewServiceFile;

            var componentTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
            var fileTable = MsiDatabaseManager.GetDatabase()?.FindTable("File");

            // Looks up the Component row whose key equals this row's Component_ value; null when
            // there is no database, no Component table or no match.
            var componentRow = componentTable?.FindRows().Where("Component", Row["Component_"].ValueAsString()).GetSingleResult();
            // AddedToTable is compared with false, so true and null both take this branch; only a
            // row explicitly not added skips it and falls through to null.
            if (Row.AddedToTable != false && componentRow == null && Row.AddedToTable != false)
                return "Error: Component does not exist (" + Row["Component_"].ValueAsString() + ")";

            // Error texts are returned as the property value rather than thrown, so they appear
            // where the file path would be shown.
            if (Row.AddedToTable != false && componentRow != null && componentRow["KeyPath"].Value.IsEmpty())
                return "Error: KeyPath is empty for selected component (" + Row["Component_"].ValueAsString() + ")";

            // KeyPath names a File row key; a trace: Component_ "C1" whose KeyPath is "F1" gives
            // the target path of File row "F1", or an error text if "F1" is missing.
            if (componentRow != null && componentRow["KeyPath"].Value.IsNotEmpty())
            {
                var targetFileRow = fileTable?.FindRows().Where("File", componentRow["KeyPath"].ValueAsString()).GetSingleResult();
                return targetFileRow != null
                    ? DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(targetFileRow)
                    : "Error: File does not exist (" + componentRow["KeyPath"].ValueAsString() + ")";
            }

            // Reached when no component row was found, or its KeyPath is empty, and the row is
            // marked as not added to its table.
            return null;
        }
    }

    [PropertyValidator(nameof(ServiceName), Validator = typeof(FieldRequiredValidator), Error = "Service Name is required")]
    public string ServiceName
    {
        get => Row["Name"].ValueAsString();
        // Unlike the other column setters, this one goes through SetPropertyWithValidaton, so the
        // required-name validator runs on every assignment.
        set { this.SetPropertyWithValidaton(val => Row["Name"].Value = value, value); }
    }

    public object DisplayName
    {
        get => Row["DisplayName"].Value;
        set
        {
            Row["DisplayName"].Value = value;
            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public object Description
    {
        get => Row["Description"].Value;
        set
        {
            Row["Description"].Value = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    public object Arguments
    {
        get => Row["Arguments"].Value;
        set
        {
            Row["Arguments"].Value = value;
            OnPropertyChanged(nameof(Arguments));
        }
    }

    public object StartName
    {
        get => Row["StartName"].Value;
        set
        {
            Row["StartName"].Value = value;
            OnPropertyChanged(nameof(StartName));
        }
    }

    public object Dependencies
    {
        get => Row["Dependencies"].Value;
        set
        {
            Row["Dependencies"].Value = value;
            OnPropertyChanged(nameof(Dependencies));
        }
    }

    public object LoadOrderGroup
    {
        get => Row["LoadOrderGroup"].Value;
        set
        {
            Row["LoadOrderGroup"].Value = value;
            OnPropertyChanged(nameof(LoadOrderGroup));
        }
    }

    public object Password
    {
        get => Row["Password"].Value;
        set
        {
            Row["Password"].Value = value;
            OnPropertyChanged(nameof(Password));
        }
    }

    public object ServiceComponent
    {
        get => Row["Component_"].Value;
        set
        {
            Row["Component_"].Value = value;
            OnPropertyChanged(nameof(ServiceComponent));
        }
    }


    /// <summary>
    /// The three start-type booleans act as one choice over the StartType column; the getter
    /// compares the stored integer with one enum value.
    /// </summary>
    public bool IsStartTypeAutomatic
    {
        get
        {
            if (Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Automatic) return true;
            return false;
        }
        // The assigned value is not read: assigning true or false both store Automatic, and
        // RefreshStartType then re-notifies all three flags so the other two report false.
        set
        {
            Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Automatic;
            RefreshStartType();
        }
    }

    public bool IsStartTypeManual
    {
        get
        {
            if (Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Manual) return true;
            return false;
        }
        set
        {
            Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Manual;
            RefreshStartType();
        }
    }

    public bool IsStartTypeDisabled
    {
        get
        {
            if (Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Disabled) return true;
            return false;
        }
        set
        {
            Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Disabled;
            RefreshStartType();
        }
    }

    /// <summary>
    /// Same single-choice pattern as the start type, over the ErrorControl column.
    /// </summary>
    public bool IsErrorControlIgnore
    {
        get
        {
            if (Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Ignore) return true;
            return false;
        }
        set
        {
            Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Ignore;
            RefreshErrorControl();
        }
    }

    public bool IsErrorControlNormal
    {
        get
        {
            if (Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Normal) return true;
            return false;
        }
        set
        {
            Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Normal;
            RefreshErrorControl();
        }
    }

    public bool IsErrorControlCritical
    {
        get
        {
            if (Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Critical) return true;
            return false;
        }
        set
        {
            Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Critical;
            RefreshErrorControl();
        }
    }

    /// <summary>
    /// ServiceType is a bit mask, so these three flags are independent: each getter tests one bit
    /// and each setter changes only that bit.
    /// </summary>
    public bool IsServiceTypeOwnProcess
    {
        get
        {
            // Convert.ToInt32 turns a null cell into 0, so an empty ServiceType reads as no flags
            // set.
            var existing = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(Row["ServiceType"].Value);
            return existing.HasFlag(MsiDatabaseConstants.ServiceTypes.OWN_PROCESS);
        }
        set
        {
            if (value != false)
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                // OR sets the bit and AND with the complement clears it, leaving other bits alone;
                // for example, with own-process and interactive both set, clearing interactive
                // leaves only own-process.
                Row["ServiceType"].Value = serviceType | (int)MsiDatabaseConstants.ServiceTypes.OWN_PROCESS;
            }
            else
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                Row["ServiceType"].Value = serviceType & ~(int)MsiDatabaseConstants.ServiceTypes.OWN_PROCESS;
            }

            // Only this flag is re-notified, since changing one bit cannot change the others.
            OnPropertyChanged(nameof(IsServiceTypeOwnProcess));
        }
    }

    public bool IsServiceTypeShareProcess
    {
        get
        {
            var existing = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(Row["ServiceType"].Value);
            return existing.HasFlag(MsiDatabaseConstants.ServiceTypes.SHARE_PROCESS);
        }
        set
        {
            if (value != false)
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                Row["ServiceType"].Value = serviceType | (int)MsiDatabaseConstants.ServiceTypes.SHARE_PROCESS;
            }
            else
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                Row["ServiceType"].Value = serviceType & ~(int)MsiDatabaseConstants.ServiceTypes.SHARE_PROCESS;
            }

            OnPropertyChanged(nameof(IsServiceTypeShareProcess));
        }
    }

    public bool IsServiceTypeInteractive
    {
        get
        {
            var existing = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(Row["ServiceType"].Value);
            return existing.HasFlag(MsiDatabaseConstants.ServiceTypes.INTERACTIVE);
        }
        set
        {
            if (value != false)
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                Row["ServiceType"].Value = serviceType | (int)MsiDatabaseConstants.ServiceTypes.INTERACTIVE;
            }
            else
            {
                var serviceType = Convert.ToInt32(Row["ServiceType"].Value);
                Row["ServiceType"].Value = serviceType & ~(int)MsiDatabaseConstants.ServiceTypes.INTERACTIVE;
            }

            OnPropertyChanged(nameof(IsServiceTypeInteractive));
        }
    }

    /// <summary>
    /// Target path of the file picked by SetTarget; ServiceFile only returns it in add-new mode.
    /// </summary>
    private string AddNewServiceFile { get; set; }

    /// <summary>
    /// The null check must run before ServiceComponent is assigned below, because it is what marks
    /// a fresh row that gets the own-process and automatic-start defaults.
    /// </summary>
    public void SetTarget(DirectoryTreeNodeFile file)
    {
        if (ServiceComponent == null)
        {
            IsServiceTypeOwnProcess = true;
            IsStartTypeAutomatic = true;
        }

        ServiceComponent = file.ComponentFK;

        var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
        var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");

        var componentRow = componentTable.FindRows().Where("Component", file.ComponentFK).GetSingleResult();
        var keyPath = componentRow["KeyPath"].ValueAsString();
        var needsNewComponent = keyPath.IsEmpty();

        // A new component is needed when the chosen file's component has no KeyPath, or when its
        // KeyPath resolves to a File row other than file.Row (compared by reference).
        if (keyPath.IsNotEmpty())
            needsNewComponent = fileTable.FindRows().Where("File", componentRow["KeyPath"].ValueAsString())
                                  .GetSingleResult() != file.Row;
        if (needsNewComponent)
            ScheduleCommit("Component_", () =>
            {
                componentTable.CreateRow();

                var componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", file.FileKey, "_C");
                MsiDatabaseUtils.InsertNewComponent(componentKey, 0, file.FileKey);

                file.ComponentFK = componentKey;
                ServiceComponent = componentKey;
            });

        // Cached so ServiceFile can show the path before the scheduled component exists.
        AddNewServiceFile = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(file.Row);
        OnPropertyChanged(nameof(ServiceFile));
        OnPropertyChanged(nameof(ServiceComponent));
    }

    /// <summary>
    /// Needed because setting one start-type flag changes what the other two getters return.
    /// </summary>
    private void RefreshStartType()
    {
        OnPropertyChanged(nameof(IsStartTypeAutomatic));
        OnPropertyChanged(nameof(IsStartTypeManual));
        OnPropertyChanged(nameof(IsStartTypeDisabled));
    }

    private void RefreshErrorControl()
    {
        OnPropertyChanged(nameof(IsErrorControlIgnore));
        OnPropertyChanged(nameof(IsErrorControlNormal));
        OnPropertyChanged(nameof(IsErrorControlCritical));
    }
}
