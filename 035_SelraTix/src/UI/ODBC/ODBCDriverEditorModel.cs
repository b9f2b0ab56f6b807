/*
 * Edits one MSI table row with Driver, Component_, Description, File_ and File_Setup columns. Each
 * property setter routes its write through SetPropertyWithValidaton under the name its
 * PropertyValidator attribute marks as required. The File and SetupFile getters turn a stored file
 * key into a target path by finding the key in the File table and asking the file editor's
 * directory tree. SetFileTarget and SetSetupFileTarget take a file node picked in that tree, store
 * its key, and hand a FileName rewrite to ScheduleCommit.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.UI.ODBC
{
    class ODBCDriverEditorModel : GenericSmartUIEditorModel
    {
        public ODBCDriverEditorModel(MsiDataRow row) : base(row)
        {

        }

        [PropertyValidator("Driver", Validator = typeof(FieldRequiredValidator), Error = "Driver is required")]
        public string Driver
        {
            get { return Row["Driver"].ValueAsString(); }
            set
            {
                SetPropertyWithValidaton<string>(val => { Row["Driver"].Value = value; }, value, "Driver");
            }
        }

        [PropertyValidator("ComponentFk", Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
        public string ComponentFk
        {
            get { return Row["Component_"].ValueAsString(); }
            set
            {
                SetPropertyWithValidaton<string>(val => { Row["Component_"].Value = value; }, value, "ComponentFk");
            }
        }

        [PropertyValidator("Description", Validator = typeof(FieldRequiredValidator), Error = "Description is required")]
        public string Description
        {
            get { return Row["Description"].ValueAsString(); }
            set
            {
                SetPropertyWithValidaton<string>(val =>
                {
                    // When no Driver key exists yet, one is generated from the new description
                    // before the description is stored, unique within the Driver column of this
                    // row's own table and built with "_ODBCDriver" passed to the generator; an
                    // existing key is kept.
                    if (Driver.IsEmpty())
                    {
                        // Assigning the Driver property rather than the column also runs Driver's
                        // own validation.
                        Driver = MsiDatabaseUtils.GenerateUniqueKey(Row.Table, "Driver", val, "_ODBCDriver");
                    }

                    Row["Description"].Value = value;
                }, value, "Description");
            }
        }

        [PropertyValidator("File", Validator = typeof(FieldRequiredValidator), Error = "File must be selected.")]
        public object File
        {
            get
            {
                var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
                var fileKey = Row["File_"].ValueAsString();
                // An empty key, or a key with no matching File row, yields null.
                if (fileKey.IsNotEmpty())
                {
                    var fileRow = fileTable.FindRows().Where("File", fileKey).GetSingleResult();
                    if (fileRow != null)
                    {
                        return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(fileRow);
                    }
                }
                return null;
            }
            set
            {
                // Stores the value as given, so callers such as SetFileTarget pass a file key,
                // while the getter returns a path; reading back does not return what was written.
                SetPropertyWithValidaton<object>(val => { Row["File_"].Value = value; }, value, "File");
            }
        }

        [PropertyValidator("SetupFile", Validator = typeof(FieldRequiredValidator), Error = "Setup file must be selected.")]
        public object SetupFile
        {
            get
            {
                var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
                var fileKey = Row["File_Setup"].ValueAsString();
                if (fileKey.IsNotEmpty())
                {
                    var fileRow = fileTable.FindRows().Where("File", fileKey).GetSingleResult();
                    if (fileRow != null)
                    {
                        return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(fileRow);
                    }
                }
                return null;
            }
            set
            {
                SetPropertyWithValidaton<object>(val => { Row["File_Setup"].Value = value; }, value, "SetupFile");
            }
        }

        public void SetFileTarget(DirectoryTreeNodeFile file)
        {
            // The row's component is copied from the chosen file's row, so both hold the same
            // Component_ value.
            File = file.FileKey;
            ComponentFk = file.Row["Component_"].ValueAsString();

            // The FileName rewrite is handed to ScheduleCommit under "File" instead of running
            // here.
            ScheduleCommit("File", () =>
            {
                // A FileName in MSI short|long form keeps only the part after the first bar, e.g.
                // "DRIVER~1.DLL|driver64.dll" becomes "driver64.dll"; with more bars only the
                // second segment survives.
                if (file.Row["FileName"].ValueAsString().Contains("|"))
                {
                    var fileValue = file.Row["FileName"].ValueAsString().Split('|')[1];
                    file.Row["FileName"].Value = fileValue;
                }
            });
        }

        public void SetSetupFileTarget(DirectoryTreeNodeFile file)
        {
            // Unlike SetFileTarget, this leaves the component unchanged.
            SetupFile = file.FileKey;

            ScheduleCommit("SetupFile", () =>
            {
                if (file.Row["FileName"].ValueAsString().Contains("|"))
                {
                    var fileValue = file.Row["FileName"].ValueAsString().Split('|')[1];
                    file.Row["FileName"].Value = fileValue;
                }
            });
        }
    }
}
