namespace SelraTix.Models
{
    using SelraTix.Commons;
    using SelraTix.Database;
    using SelraTix.Presentation;
    using SelraTix.ViewModels;
    using System;
    using SelraTix.UI.FileEditor;

    /// <summary>
    /// Service Editor Model
    /// </summary>
    /// <seealso cref="SelraTix.Models.GenericSmartUIEditorModel" />
    public class ServiceEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceEditorModel"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="addNewMode">if set to <c>true</c> [add new mode].</param>
        public ServiceEditorModel(MsiDataRow row, bool addNewMode) : base(row)
        {
            this.AddNewMode = addNewMode;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add new mode].
        /// </summary>
        private bool AddNewMode { get; set; }

        /// <summary>
        /// Gets or sets the add new service file.
        /// </summary>
        private string AddNewServiceFile { get; set; }

        /// <summary>
        /// Gets the service file.
        /// </summary>
        [PropertyValidator("ServiceFile", Validator = typeof(FieldRequiredValidator), Error = "Serivce File must be selected.")]
        public object ServiceFile
        {
            get
            {
                // While adding, the path chosen through SetTarget wins, because the new component
                // may only be created later by the scheduled commit and a lookup would not find it
                // yet.
                if (this.AddNewMode && this.AddNewServiceFile.IsNotEmpty())
                {
                    return this.AddNewServiceFile;
                }

                var tableComponent = MsiDatabaseManager.GetDatabase().FindTable("Component");
                var tableFile = MsiDatabaseManager.GetDatabase().FindTable("File");

                // The file is found through the row's component and that component's KeyPath, not
                // stored on the service row itself.
                var componentRow = tableComponent.FindRows()
                    .Where("Component", this.Row["Component_"].ValueAsString())
                    .GetSingleResult();

                // The error texts are returned as the displayed value instead of being thrown, so
                // the editor shows them in place of a path.
                if (this.Row.AddedToTable && componentRow == null)
                {
                    if (this.Row.AddedToTable)
                    {
                        // The inner check repeats the outer condition, so this branch always
                        // returns when reached.
                        return "Error: Component does not exist (" + this.Row["Component_"].ValueAsString() + ")";
                    }
                }
                else if (this.Row.AddedToTable && componentRow != null && componentRow["KeyPath"].Value.IsEmpty())
                {
                    return "Error: KeyPath is empty for selected component (" + this.Row["Component_"].ValueAsString() + ")";
                }
                else if (componentRow != null && componentRow["KeyPath"].Value.IsNotEmpty())
                {
                    var fileRow = tableFile.FindRows()
                        .Where("File", componentRow["KeyPath"].ValueAsString())
                        .GetSingleResult();

                    if (fileRow != null)
                    {
                        // The path shown is resolved through the file editor's directory tree, so
                        // it follows the directory layout currently loaded there.
                        return DependencyManager.Find<FileEditorViewModel>().DirectoryTree
                            .GetMsiTargetPath(fileRow);
                    }

                    return "Error: File does not exist (" + componentRow["KeyPath"].ValueAsString() + ")";
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the Service Name
        /// </summary>
        [PropertyValidator("ServiceName", Validator = typeof(FieldRequiredValidator), Error = "Serivce Name is required")]
        public string ServiceName
        {
            get
            {
                return this.Row["Name"].ValueAsString();
            }

            set
            {
                // Going through SetPropertyWithValidaton runs the required-field check on
                // ServiceName, unlike the other setters, which write and notify directly.
                this.SetPropertyWithValidaton(val =>
                {
                    this.Row["Name"].Value = value;
                }, value, nameof(this.ServiceName));
            }
        }

        /// <summary>
        /// Gets or sets the Display Name
        /// </summary>
        public object DisplayName
        {
            get
            {
                return this.Row["DisplayName"].Value;
            }

            set
            {
                this.Row["DisplayName"].Value = value;
                this.OnPropertyChanged(nameof(this.DisplayName));
            }
        }

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        public object Description
        {
            get
            {
                return this.Row["Description"].Value;
            }

            set
            {
                this.Row["Description"].Value = value;
                this.OnPropertyChanged(nameof(this.Description));
            }
        }

        /// <summary>
        /// Gets or sets the Arguments
        /// </summary>
        public object Arguments
        {
            get
            {
                return this.Row["Arguments"].Value;
            }

            set
            {
                this.Row["Arguments"].Value = value;
                this.OnPropertyChanged(nameof(this.Arguments));
            }
        }

        /// <summary>
        /// Gets or sets the Start Service Account
        /// </summary>
        public object StartName
        {
            get
            {
                return this.Row["StartName"].Value;
            }

            set
            {
                this.Row["StartName"].Value = value;
                this.OnPropertyChanged(nameof(this.StartName));
            }
        }

        /// <summary>
        /// Gets or sets the Dependencies
        /// </summary>
        public object Dependencies
        {
            get
            {
                return this.Row["Dependencies"].Value;
            }

            set
            {
                this.Row["Dependencies"].Value = value;
                this.OnPropertyChanged(nameof(this.Dependencies));
            }
        }

        /// <summary>
        /// Gets or sets the Load Order Group
        /// </summary>
        public object LoadOrderGroup
        {
            get
            {
                return this.Row["LoadOrderGroup"].Value;
            }

            set
            {
                this.Row["LoadOrderGroup"].Value = value;
                this.OnPropertyChanged(nameof(this.LoadOrderGroup));
            }
        }

        /// <summary>
        /// Gets or sets the Password
        /// </summary>
        public object Password
        {
            get
            {
                return this.Row["Password"].Value;
            }

            set
            {
                this.Row["Password"].Value = value;
                this.OnPropertyChanged(nameof(this.Password));
            }
        }

        /// <summary>
        /// Gets or sets the Service Component
        /// </summary>
        public object ServiceComponent
        {
            get
            {
                return this.Row["Component_"].Value;
            }

            set
            {
                this.Row["Component_"].Value = value;
                this.OnPropertyChanged(nameof(this.ServiceComponent));
            }
        }

        /// <summary>
        /// Refreshes the type of the start.
        /// </summary>
        private void RefreshStartType()
        {
            // All three start-type flags are raised together because setting one changes the
            // single StartType column they all read, so the other radio options must also refresh.
            this.OnPropertyChanged(nameof(this.IsStartTypeAutomatic));
            this.OnPropertyChanged(nameof(this.IsStartTypeManual));
            this.OnPropertyChanged(nameof(this.IsStartTypeDisabled));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is start type automatic.
        /// </summary>
        /// <value><c>true</c> if this instance is start type automatic; otherwise, <c>false</c>.</value>
        public bool IsStartTypeAutomatic
        {
            get
            {
                if (this.Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Automatic)
                {
                    return true;
                }

                return false;
            }

            set
            {
                // The assigned value is ignored; any set, including false, writes this start type,
                // which fits radio-button bindings that only send true.
                this.Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Automatic;
                this.RefreshStartType();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is start type manual.
        /// </summary>
        /// <value><c>true</c> if this instance is start type manual; otherwise, <c>false</c>.</value>
        public bool IsStartTypeManual
        {
            get
            {
                if (this.Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Manual)
                {
                    return true;
                }

                return false;
            }

            set
            {
                this.Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Manual;
                this.RefreshStartType();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is start type disabled.
        /// </summary>
        /// <value><c>true</c> if this instance is start type disabled; otherwise, <c>false</c>.</value>
        public bool IsStartTypeDisabled
        {
            get
            {
                if (this.Row["StartType"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceStartType.Disabled)
                {
                    return true;
                }

                return false;
            }

            set
            {
                this.Row["StartType"].Value = (int)MsiDatabaseConstants.ServiceStartType.Disabled;
                this.RefreshStartType();
            }
        }

        /// <summary>
        /// Refreshes the type of the error control.
        /// </summary>
        private void RefreshErrorControl()
        {
            // The three error-control flags share the ErrorControl column, so one change must
            // notify all of them.
            this.OnPropertyChanged(nameof(this.IsErrorControlIgnore));
            this.OnPropertyChanged(nameof(this.IsErrorControlNormal));
            this.OnPropertyChanged(nameof(this.IsErrorControlCritical));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is error control ignore.
        /// </summary>
        /// <value><c>true</c> if this instance is error control ignore; otherwise, <c>false</c>.</value>
        public bool IsErrorControlIgnore
        {
            get
            {
                if (this.Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Ignore)
                {
                    return true;
                }

                return false;
            }

            set
            {
                // As with start type, the incoming value is ignored and this option is written
                // regardless.
                this.Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Ignore;
                this.RefreshErrorControl();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is error control normal.
        /// </summary>
        /// <value><c>true</c> if this instance is error control normal; otherwise, <c>false</c>.</value>
        public bool IsErrorControlNormal
        {
            get
            {
                if (this.Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Normal)
                {
                    return true;
                }

                return false;
            }

            set
            {
                this.Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Normal;
                this.RefreshErrorControl();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is error control critical.
        /// </summary>
        /// <value><c>true</c> if this instance is error control critical; otherwise, <c>false</c>.</value>
        public bool IsErrorControlCritical
        {
            get
            {
                if (this.Row["ErrorControl"].Value.ToInt() == (int)MsiDatabaseConstants.ServiceErrorControl.Critical)
                {
                    return true;
                }

                return false;
            }

            set
            {
                this.Row["ErrorControl"].Value = (int)MsiDatabaseConstants.ServiceErrorControl.Critical;
                this.RefreshErrorControl();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is service type ownprocess.
        /// </summary>
        /// <value><c>true</c> if this instance is service type ownprocess; otherwise, <c>false</c>.</value>
        public bool IsServiceTypeOwnProcess
        {
            get
            {
                // ServiceType is a bit set, so each checkbox tests its own flag; Convert.ToInt32
                // turns a null column into 0, meaning no flags.
                var type = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(this.Row["ServiceType"].Value);
                return type.HasFlag(MsiDatabaseConstants.ServiceTypes.OwnProcess);
            }

            set
            {
                if (value)
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type | (int)MsiDatabaseConstants.ServiceTypes.OwnProcess;
                }
                else
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type & ~(int)MsiDatabaseConstants.ServiceTypes.OwnProcess;
                }

                this.OnPropertyChanged(nameof(this.IsServiceTypeOwnProcess));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is service type share process.
        /// </summary>
        /// <value><c>true</c> if this instance is service type share process; otherwise, <c>false</c>.</value>
        public bool IsServiceTypeShareProcess
        {
            get
            {
                var type = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(this.Row["ServiceType"].Value);
                return type.HasFlag(MsiDatabaseConstants.ServiceTypes.ShareProcess);
            }

            set
            {
                if (value)
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type | (int)MsiDatabaseConstants.ServiceTypes.ShareProcess;
                }
                else
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type & ~(int)MsiDatabaseConstants.ServiceTypes.ShareProcess;
                }

                this.OnPropertyChanged(nameof(this.IsServiceTypeShareProcess));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is service type interactive.
        /// </summary>
        /// <value><c>true</c> if this instance is service type interactive; otherwise, <c>false</c>.</value>
        public bool IsServiceTypeInteractive
        {
            get
            {
                var type = (MsiDatabaseConstants.ServiceTypes)Convert.ToInt32(this.Row["ServiceType"].Value);
                return type.HasFlag(MsiDatabaseConstants.ServiceTypes.Interactive);
            }

            set
            {
                if (value)
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type | (int)MsiDatabaseConstants.ServiceTypes.Interactive;
                }
                else
                {
                    var type = Convert.ToInt32(this.Row["ServiceType"].Value);
                    this.Row["ServiceType"].Value = type & ~(int)MsiDatabaseConstants.ServiceTypes.Interactive;
                }

                this.OnPropertyChanged(nameof(this.IsServiceTypeInteractive));
            }
        }

        /// <summary>
        /// Sets the target.
        /// </summary>
        /// <param name="file">The file.</param>
        public void SetTarget(DirectoryTreeNodeFile file)
        {
            // A service with no component yet is taken as brand new, so it gets defaults of
            // own-process and automatic start.
            if (this.ServiceComponent == null)
            {
                this.IsServiceTypeOwnProcess = true;
                this.IsStartTypeAutomatic = true;
            }

            // The component is assigned before the lookup below, which is expected to find this
            // component row; a missing row would fail at the KeyPath read.
            this.ServiceComponent = file.ComponentFK;

            var tableComponent = MsiDatabaseManager.GetDatabase().FindTable("Component");
            var tableFile = MsiDatabaseManager.GetDatabase().FindTable("File");

            var rowComponent = tableComponent.FindRows()
                .Where("Component", file.ComponentFK)
                .GetSingleResult();

            var keyPath = rowComponent["KeyPath"].ValueAsString();

            bool changeKeyPath = keyPath.IsEmpty();
            if (keyPath.IsNotEmpty())
            {
                // The KeyPath must point at this exact file row for the service to install that
                // file; otherwise a component dedicated to the file is needed.
                changeKeyPath = tableFile.FindRows()
                    .Where("File", rowComponent["KeyPath"].ValueAsString())
                    .GetSingleResult() != file.Row;
            }

            if (changeKeyPath)
            {
                // Creating the component is deferred to commit, so cancelling the editor leaves
                // the Component table untouched.
                this.ScheduleCommit("Component_", () =>
                {
                    tableComponent.CreateRow();

                    // The key is built from the file key with an "_C" suffix and made unique
                    // within the Component table.
                    var componentKeyName = MsiDatabaseUtils.GenerateUniqueKey(tableComponent, "Component", file.FileKey, "_C");
                    MsiDatabaseUtils.InsertNewComponent(componentKeyName, 0, file.FileKey);

                    // The file is moved to the new component so the component's KeyPath, the file
                    // key, matches it.
                    file.ComponentFK = componentKeyName;

                    this.ServiceComponent = componentKeyName;
                });
            }

            // The path is cached for the getter because the new component does not exist until
            // commit.
            this.AddNewServiceFile = DependencyManager.Find<FileEditorViewModel>().DirectoryTree
                        .GetMsiTargetPath(file.Row);

            // ServiceFile is computed, so it needs an explicit notification once the cached path
            // changes.
            this.OnPropertyChanged(nameof(this.ServiceFile));
            this.OnPropertyChanged(nameof(this.ServiceComponent));
        }
    }
}
