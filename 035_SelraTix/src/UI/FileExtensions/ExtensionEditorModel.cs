/*
 * Wraps one Extension table row for an editor, exposing its columns as bindable properties with
 * change notification and required-field validation. The row's icon is resolved once at
 * construction by following ProgId_ to the ProgId table's Icon_ column and then to the Icon
 * table's Data stream. Setting ProgIdFk while no icon is loaded repeats that lookup. SetIcon
 * stores the icon locally and schedules a commit that adds it to the Icon table when needed and
 * links it from the ProgId row. Verbs and TargetPath query the database again on every read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.UI.FileExtensions
{
    public class ExtensionEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Cached icon, loaded by Init, replaced by SetIcon and exposed read-only through Icon.
        /// </summary>
        private Icon icon;

        public ExtensionEditorModel(MsiDataRow row)
            : base(row)
        {
            Init();
        }

        private void Init()
        {
            icon = GetIcon();
        }

        [PropertyValidator("Extension", Validator = typeof(FieldRequiredValidator), Error = "Extension is required.")]
        public object Extension
        {
            get { return Row["Extension"].Value; }
            // Goes through SetPropertyWithValidaton so the FieldRequiredValidator declared above
            // runs under the property name "Extension".
            set { SetPropertyWithValidaton(val => Row["Extension"].Value = value, value, "Extension"); }
        }

        public object ComponentFk
        {
            get { return Row["Component_"].Value; }
            set
            {
                // Written without validation; only the change notification is raised.
                Row["Component_"].Value = value;
                OnPropertyChanged("ComponentFk");
            }
        }

        [PropertyValidator("ProgIdFk", Validator = typeof(FieldRequiredValidator), Error = "ProgId is required.")]
        public object ProgIdFk
        {
            get { return Row["ProgId_"].Value; }
            set
            {
                // The whole update, including the icon lookup, runs inside the validated setter
                // for "ProgIdFk".
                SetPropertyWithValidaton(val =>
                {
                    Row["ProgId_"].Value = value;
                    // An icon is looked up only when none is loaded, so an icon that is already
                    // set is kept when the ProgId changes.
                    if (Icon == null)
                    {
                        string iconName = null;
                        var iconTable = MsiDatabaseManager.GetDatabase().FindTable("Icon");
                        var progTable = MsiDatabaseManager.GetDatabase().FindTable("ProgId");

                        // The lookup needs both the Icon_ and IconIndex columns; otherwise
                        // iconName stays null, no icon is set, and only the Icon change
                        // notification is raised.
                        if (progTable.IsNotEmpty() && progTable.HasColumn("Icon_") && progTable.HasColumn("IconIndex"))
                        {
                            // Reads ProgIdFk back, so it matches the value written just above.
                            iconName = progTable.FindRows().Where("ProgId", ProgIdFk.SafeToString())
                                .GetSingleResult()?["Icon_"].ValueAsString();
                        }

                        if (iconTable != null && iconName != null)
                        {
                            var iconRow = iconTable.FindRows().Where("Name", iconName).GetSingleResult();

                            if (iconRow != null)
                            {
                                using (Stream iconStream = iconRow["Data"].Value as Stream)
                                {
                                    List<Icon> iconList = IconExtractor.ExtractIcons(iconStream);
                                    // Passing the existing Icon row's name makes CommitIconChange
                                    // skip creating a row and only relink the ProgId row; when no
                                    // icon can be extracted, null is stored.
                                    SetIcon(iconRow["Name"].ValueAsString(), iconList.FirstOrDefault());
                                }
                            }
                        }
                        OnPropertyChanged("Icon");
                    }
                }, value, "ProgIdFk");
            }
        }

        public object MIMEFk
        {
            get
            {
                 return Row["MIME_"].Value;
            }
            set
            {
                Row["MIME_"].Value = value;
                OnPropertyChanged("MIMEFk");
            }
        }

        public object FeatureFk
        {
            get { return Row["Feature_"].Value; }
            set
            {
                Row["Feature_"].Value = value;
                OnPropertyChanged("FeatureFk");
            }
        }

        public Icon Icon
        {
            get { return icon; }
        }

        /// <summary>
        /// Returns null at the first missing step: no ProgId table or Icon_ column, null ProgIdFk,
        /// empty Icon_, no Icon table or Name column, no matching Icon row, or a null Data stream.
        /// </summary>
        private Icon GetIcon()
        {
            // Finds the ProgId row by a primary key built from the ProgId_ value, while the
            // ProgIdFk setter matches on the ProgId column.
            var progIdPk = new MsiDataRowPrimaryKey(Row["ProgId_"].ValueAsString());
            var progIdTable = MsiDatabaseManager.GetDatabase().FindTable("ProgId");
            if (progIdTable != null && ProgIdFk != null && progIdTable.HasColumn("Icon_"))
            {
                var iconName = progIdTable.FindRows().Where(progIdPk).GetSingleResult()?["Icon_"].ValueAsString();
                if (iconName.IsNotEmpty())
                {
                    var iconTable = MsiDatabaseManager.GetDatabase().FindTable("Icon");
                    if (iconTable != null && iconTable.HasColumn("Name"))
                    {
                        var iconRow = iconTable.FindRows().Where("Name", iconName).GetSingleResult();

                        if (iconRow != null)
                        {
                            var iconStream = (MsiStream) iconRow["Data"].Value;
                            if (iconStream != null)
                            {
                                Icon icon = IconExtractor.ExtractIcons(iconStream).FirstOrDefault();
                                // Only the first extracted icon is kept, and the stream is closed
                                // once it has been read.
                                iconStream.Close();
                                return icon;
                            }
                        }
                    }
                }
            }
            return null;
        }

        [PropertyValidator("TargetPath", Validator = typeof(FieldRequiredValidator), Error = "Executable file is required.")]
        public string TargetPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(GetFileFromComponent());

        /// <summary>
        /// Returns the File row named by the component's KeyPath, or null when the Component table,
        /// the component row, the File table or the file row is missing.
        /// </summary>
        private MsiDataRow GetFileFromComponent()
        {
            var componentRow = MsiDatabaseManager.GetDatabase().FindTable("Component")?.FindRows().Where("Component", ComponentFk.SafeToString()).GetSingleResult();
            if (componentRow.IsNotEmpty())
            {
                var keyPath = componentRow["KeyPath"].ValueAsString();
                var fileRow = MsiDatabaseManager.GetDatabase().FindTable("File")?.FindRows().Where("File", keyPath).GetSingleResult();

                if (fileRow.IsNotEmpty())
                {
                    return fileRow;
                }
                return null;
            }
            return null;
        }

        public List<ExtensionVerbModel> Verbs
        {
            get
            {
                var verbTable = MsiDatabaseManager.GetDatabase().FindTable("Verb");
                // Returns null, not an empty list, when the Verb table is missing or empty,
                // Extension is empty, or the Extension_ column is absent.
                if (verbTable.IsNotEmpty() && Extension.IsNotEmpty() && verbTable.HasColumn("Extension_"))
                {
                    return verbTable.FindRows()
                        .Where("Extension_", Extension.SafeToString()).GetResultList()
                        .Select(x => new ExtensionVerbModel(x)).ToList();
                }
                return null;
            }
        }

        public void SetIcon(string fileName, Icon icon)
        {
            // The cached icon changes before the commit is scheduled, so bindings see the new icon
            // at once.
            this.icon = icon;
            CommitIconChange(fileName, icon);
            OnPropertyChanged("Icon");
        }
        
        private void CommitIconChange(string fileName, Icon selectedIcon)
        {
            // Example: a fileName of "app.ico" skips the Icon table and only sets the ProgId row's
            // Icon_ to "app.ico" and its IconIndex to 0; an empty fileName first stores the icon
            // bytes as a new Icon row under a generated name.
            System.Action action = (() =>
            {
                var iconName = fileName;
                if (iconName.IsEmpty())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        var icons = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
                        selectedIcon.Save(ms);
                        // Rewinds after Save so the Data column is read from the start of the icon
                        // bytes.
                        ms.Seek(0, SeekOrigin.Begin);

                        // Builds the new row's Name from the Icon table's Name column, using
                        // "Icon" as the base.
                        iconName = new UniqueColumnValueGenerator(icons, "Name", ".ico", true).GenerateUniqueFor("Icon");

                        var iconRow = icons.CreateRow();
                        iconRow["Name"].Value = iconName;
                        iconRow["Data"].Value = ms;
                        icons.AddRow(iconRow);
                    }
                }
                var progIdTable = MsiDatabaseManager.GetDatabase().FindTable("ProgId");

                if (progIdTable.IsNotEmpty() && progIdTable.HasColumn("Icon_") && progIdTable.HasColumn("IconIndex"))
                {
                    var row = progIdTable.FindRows().Where("ProgId", ProgIdFk.SafeToString()).GetSingleResult();
                    // When no ProgId row matches, nothing is linked, and any Icon row added above
                    // stays in the table.
                    if (row == null)
                        return;
                    row["Icon_"].Value = iconName;
                    row["IconIndex"].Value = 0;
                }
            });
            // The action is handed to ScheduleCommit under the key "Icon_" and is not run here.
            ScheduleCommit("Icon_", action);
        }
    }
}
