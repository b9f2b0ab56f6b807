/*
 * Edits a set of IniFile-table rows as one INI document. The rows' shared file name, component,
 * action and directory live in proxy fields, and the rows are rendered as section and key=value
 * text. Setters update the proxy fields at once but wrap their database writes in closures passed
 * to ScheduleCommit. ScheduleCommit runs a closure immediately when every row is already in its
 * table; otherwise it queues the closure under an ordering key until Commit. Commit runs the queue
 * sorted by key, so directory, action, component and file name are written before the IniFile text
 * rebuilds the rows.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SelraTix.Models
{
    public class IniFileEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Live list of the rows being edited. Init reads the shared column values from its first
        /// row only, so values on later rows are not read.
        /// </summary>
        private List<MsiDataRow> rows;
        private string fileName;
        private string componentFk;
        /// <summary>
        /// Nullable, so an unset Action column stays null; the FileName setter turns null into 0.
        /// </summary>
        private int? action;
        private string dirProperty;
        private string targetPath;
        private string iniFile;
        /// <summary>
        /// Short-name form of fileName. It is filled when FileName is read or when its commit runs.
        /// An IniFile commit writes it into the FileName column and uses it in the duplicate-key
        /// check.
        /// </summary>
        private string iniFileName;

        public IniFileEditorModel(List<MsiDataRow> rows) : base(null)
        {
            this.rows = rows;

            // Init needs rows assigned first, since every field it fills is read from the list.
            Init();
        }

        private void Init()
        {
            fileName = rows.FirstOrDefault()?["FileName"].ValueAsString().GetTargetName();
            componentFk = rows.FirstOrDefault()?["Component_"].ValueAsString();
            action = rows.FirstOrDefault()?["Action"].Value.ToNullableInt();
            dirProperty = rows.FirstOrDefault()?["DirProperty"].ValueAsString();
            // The target path is looked up from dirProperty in the directory tree of the
            // registered FileEditorViewModel, so dirProperty must be set before this line.
            targetPath = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory(dirProperty);
            iniFile = GetIniFileContent();
        }

        public override void Refresh()
        {
            // Rereads everything from the rows, overwriting any proxy values set since; entries
            // already in CommitQueue are left as they are.
            Init();

            OnPropertyChanged(nameof(FileName));
            OnPropertyChanged(nameof(ComponentFk));
            OnPropertyChanged(nameof(Action));
            OnPropertyChanged(nameof(DirProperty));
            OnPropertyChanged(nameof(TargetPath));
            OnPropertyChanged(nameof(IniFile));
        }

        public override void ScheduleCommit(string columnName, Action action)
        {
            // The closure is queued when any row is not yet added to its table; when all rows are
            // in their table, or rows is empty, it runs at once. Because columnName is the
            // dictionary key, a later edit of the same property replaces the earlier queued
            // closure instead of adding a second one.
            if (rows.Where(x => x.AddedToTable == false).Any())
            {
                CommitQueue[columnName] = action;
            }
            else
            {
                action();
            }
        }

        public void Commit()
        {
            // Keys sort as strings: "Ordered1" (directory), "Ordered2" (action), "Ordered3"
            // (component), "Ordered4" (file name), then "Oredered5" (IniFile rebuild), which comes
            // last because "Ord" sorts before "Ore".
            foreach (var commitAction in CommitQueue.OrderBy(x => x.Key).Select(x => x.Value).ToList())
            {
                commitAction();
            }

            // If a closure throws, this line is not reached and the queue keeps every entry,
            // including those that already ran.
            CommitQueue.Clear();
        }

        public void AddRow(MsiDataRow row)
        {
            rows.Add(row);
            // Each row mutator rebuilds the INI text from the whole list and raises the IniFile
            // change through SetProperty. No commit is scheduled, since only the in-memory list
            // changes.
            SetProperty(ref iniFile, GetIniFileContent(), nameof(IniFile));
        }

        public void AddRows(IEnumerable<MsiDataRow> rows)
        {
            this.rows.AddRange(rows);
            SetProperty(ref iniFile, GetIniFileContent(), nameof(IniFile));
        }

        public void RemoveRow(MsiDataRow row)
        {
            rows.Remove(row);
            SetProperty(ref iniFile, GetIniFileContent(), nameof(IniFile));
        }

        public void RemoveRows(IEnumerable<MsiDataRow> rows)
        {
            // A row that is not in the list is skipped, as List.Remove then just returns false.
            foreach (var row in rows)
            {
                this.rows.Remove(row);
            }
            SetProperty(ref iniFile, GetIniFileContent(), nameof(IniFile));
        }

        public void ReplaceRow(MsiDataRow rowToReplace, MsiDataRow newRow)
        {
            // rowToReplace must be in the list: otherwise IndexOf returns -1 and Insert throws
            // ArgumentOutOfRangeException. Removing before inserting keeps newRow at the old
            // position, e.g. [a,b,c] with b replaced by x gives [a,x,c].
            var indexToReplace = rows.IndexOf(rowToReplace);
            rows.Remove(rowToReplace);
            rows.Insert(indexToReplace, newRow);
            SetProperty(ref iniFile, GetIniFileContent(), nameof(IniFile));
        }

        public void SetDirectory(DirectoryTreeNode node)
        {
            Action action = () =>
            {
                // The Directory table is looked up when the closure runs. If the table is absent,
                // searchRow is null and InsertNewDirectory creates the table as well.
                var dirTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                //check if directory is imported
                var searchRow = dirTable?.FindRows().Where("Directory", node.Directory).GetSingleResult();

                if (searchRow == null)
                {
                    InsertNewDirectory(dirTable, node.Directory, node.DirectoryParent, node.DefaultDir);
                }

                foreach (var row in rows.ToList())
                {
                    row["DirProperty"].Value = node.Directory;
                }
            };
            
            // Queued as "Ordered1", so the directory row exists before later steps, including the
            // IniFile rebuild that writes dirProperty into new rows.
            ScheduleCommit("Ordered1", action);

            //update proxy
            SetProperty(ref dirProperty, node.Directory, nameof(DirProperty));
            // dirProperty is assigned on the line above, so the target path is resolved for the
            // new directory.
            SetProperty(ref targetPath, DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory(dirProperty), nameof(TargetPath));
        }

        /// <summary>
        /// Adds a Directory row for key under parentDir, creating the Directory table when dirTable
        /// is null. The row goes into the table before the table is added to the database, and the
        /// table is added only if it is not there yet.
        /// </summary>
        private MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            if (dirTable == null)
            {
                dirTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
            }

            var dirRow = dirTable.CreateRow();

            dirRow["Directory"].Value = key;
            dirRow["Directory_Parent"].Value = parentDir;

            // Keys listed in the predefined directory config keep defaultDir as given. Any other
            // key gets a DefaultDir formatted by a short-name generator over the Directory table's
            // "Directory" column.
            if (!Database.Config.PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
            {
                dirRow["DefaultDir"].Value = defaultDir.FormatFileName(new ShortNameGenerator(dirTable, "Directory"));
            }
            else
            {
                dirRow["DefaultDir"].Value = defaultDir;
            }

            dirTable.AddRow(dirRow);

            if (!dirTable.AddedToDatabase)
            {
                MsiDatabaseManager.GetDatabase().AddTable(dirTable);
            }

            return dirRow;
        }

        /// <summary>
        /// Builds the text section by section. For example, rows (a,z,2), (b,x,1), (a,y,3) as
        /// (Section,Key,Value) give "[a]", "y=3", "z=2", "[b]", "x=1", each on its own line. Rows
        /// with an empty Section are left out, and keys are not merged, so a duplicate key in a
        /// section appears twice.
        /// </summary>
        private string GetIniFileContent()
        {
            var iniFileContent = new StringBuilder(string.Empty);

            var sections = rows?.Where(x => x["Section"].ValueAsString().IsNotEmpty()).Select(x => x["Section"].ValueAsString()).Distinct().OrderBy(y=>y).ToList();

            foreach (var section in sections)
            {
                iniFileContent.AppendLine("[" + section + "]");

                var keyValues = rows.Where(x => x["Section"].ValueAsString() == section).OrderBy(x=>x["Key"].ValueAsString()).ToList();

                foreach (var keyValue in keyValues)
                {
                    // AppendLine ends each line with Environment.NewLine, the separator the
                    // IniFile setter splits on, so the text always ends with a line break.
                    iniFileContent.AppendLine(keyValue["Key"].ValueAsString() + "=" + keyValue["Value"].ValueAsString());
                }
            }

            return iniFileContent.SafeToString();
        }

        [PropertyValidator(nameof(FileName), Validator = typeof(FieldRequiredValidator), Error = "File name is required.")]
        public string FileName
        {
            // Reading refreshes iniFileName with the short-name form built over the first row's
            // table, but the getter returns the unformatted fileName. With no rows it returns null
            // and leaves iniFileName unchanged.
            get
            {
                if (rows.IsNotEmpty())
                {
                    var gen = new ShortNameGenerator(rows.First().Table, "DefaultDir");
                    var retFileName = fileName.FormatFileName(gen);
                    iniFileName = retFileName;
                    return fileName;
                }

                return null;
            }
            set
            {
                // A ComponentFk not found in the Component table is replaced by a unique key built
                // from the new name with suffix "_C", and a null Action becomes 0. Both
                // assignments go through their own setters, so they queue "Ordered3" and
                // "Ordered2" ahead of this setter's "Ordered4".
                this.SetPropertyWithValidaton(val =>
                {
                    var iniTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
                    if (iniTable == null)
                    {
                        iniTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Component");
                    }

                    var parent = iniTable.FindRows().Where("Component", ComponentFk).GetSingleResult();
                    if (parent == null)
                    {
                        ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(iniTable, "Component", val, "_C");
                    }

                    if (Action == null)
                    {
                        Action = 0;
                    }

                    Action action = () =>
                    {
                        // The closure formats value, the name being set, and writes the short-name
                        // form into iniFileName and into every row's FileName column.
                        if (rows.IsNotEmpty())
                        {
                            var updateGenerator = new ShortNameGenerator(rows.First().Table, "DefaultDir");
                            var newfileName = value.FormatFileName(updateGenerator);

                            iniFileName = newfileName;

                            foreach (var row in rows.ToList())
                            {
                                row["FileName"].Value = newfileName;
                            }
                        }
                    };

                    ScheduleCommit("Ordered4", action);

                    /* update proxy */
                    SetProperty(ref fileName, value, nameof(FileName));

                }, value, nameof(FileName));
            }
        }

        [PropertyValidator(nameof(ComponentFk), Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
        public string ComponentFk
        {
            get
            {
                return componentFk;
            }
            set
            {
                this.SetPropertyWithValidaton(val =>
                {
                    // Every row's Component_ column gets the new key even when value is empty; in
                    // that case no component is looked up or created.
                    Action action = () =>
                    {
                        /* create parent component first if it does not exist */
                        if (value.IsNotEmpty())
                        {
                            var fileTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
                            // The lookup uses the new value. The component is therefore
                            // created only when the new name is absent.
                            var parent = fileTable?.FindRows().Where("Component", value).GetSingleResult();
                            if (parent == null)
                            {
                                MsiDatabaseUtils.InsertNewComponent(value, 0, null);
                            }
                        }

                        /* commit to rows */
                        foreach (var row in rows.ToList())
                        {
                            row["Component_"].Value = value;
                        }
                    };

                    ScheduleCommit("Ordered3", action);

                    SetProperty(ref componentFk, value, nameof(ComponentFk));
                }, value, nameof(ComponentFk));
            }
        }

        [PropertyValidator(nameof(Action), Validator = typeof(FieldRequiredValidator), Error = "Action is required.")]
        public int? Action
        {
            get
            {
                return action;
            }
            set
            {
                this.SetPropertyWithValidaton(val =>
                {
                    Action action = () =>
                    {
                        foreach (var row in rows.ToList())
                        {
                            row["Action"].Value = value;
                        }
                    };

                    ScheduleCommit("Ordered2", action);

                    // The local delegate named action hides the field, which is why the field is
                    // reached as this.action here.
                    SetProperty(ref this.action, value, nameof(Action));
                }, value, nameof(Action));
            }
        }

        public string IniFile
        {
            get
            {
                return iniFile;
            }
            set
            {
                // Unchanged text does nothing. Changed text is checked line by line first, so
                // invalid input throws before anything is queued.
                if (iniFile != value)
                {
                    var iniFileLines = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    // Text with no Environment.NewLine splits into a single element and is
                    // rejected, so even a lone valid line such as "[a]" needs a line break.
                    if(iniFileLines.Length == 1)
                    {
                        throw new AppRuntimeException("Ini file structure contains illegal line: \"" + iniFileLines[0] + "\"");
                    }
                    
                    foreach(var line in iniFileLines)
                    {
                        // A line passes if it is a bracketed section with at least one character
                        // inside, or contains an '=' with a character on each side, or is empty or
                        // whitespace only. Lines such as "key=" or a bare word throw.
                        var matchSection = Regex.Match(line, "^\\[.+\\]$", RegexOptions.IgnoreCase); 
                        var matchKeyValue = Regex.Match(line, ".+\\=.+", RegexOptions.IgnoreCase);
                        var replaceEmptyLine = Regex.Replace(line, @"\s+", string.Empty);
                        if (!matchSection.Success && !matchKeyValue.Success && replaceEmptyLine.Length > 0)
                        {
                            throw new AppRuntimeException("Ini file structure contains illegal line: \"" + line + "\"");
                        }
                    }

                    Action action = () =>
                    {
                        var db = MsiDatabaseManager.GetDatabase();
                        var table = db.FindTable("IniFile");

                        List<MsiDataRow> newRows = new List<MsiDataRow>();
                        string currentSection = "";

                        // A missing IniFile table is replaced by the first row's table, so this
                        // needs rows to hold at least one row.
                        if (table == null)
                        {
                            db.AddTable(Rows.FirstOrDefault().Table);
                            table = db.FindTable("IniFile");
                        }

                        // When the first row has a primary key, all current rows are deleted from
                        // the table so the parsed text replaces them.
                        if (!rows.FirstOrDefault().PrimaryKey.SafeToString().IsEmpty())
                        {
                            table.DeleteRows(rows);
                        }

                        foreach (var line in iniFileLines)
                        {
                            // The section test comes first, so a header like "[a=b]" sets the
                            // section rather than adding a key. Lines with '=' before any header,
                            // and blank lines, add no row.
                            if (line.StartsWith("[") && line.EndsWith("]"))
                            {
                                currentSection = line.Substring(1, line.Length - 2);

                                continue;
                            }

                            if (line.Contains("="))
                            {
                                if (currentSection != "")
                                {
                                    // The key is the text before the first '='. The value is the
                                    // text after it, so for "a=b=a=c" the value becomes "b=a=c".
                                    var keyValue = line.Split(new string[] { "=" }, StringSplitOptions.None);
                                    var currentKey = keyValue[0];

                                    // A repeated key within one section throws, e.g. "[s]", "k=1",
                                    // "k=2". Keys are not trimmed, so "k" and "k " count as
                                    // different keys.
                                    if (newRows.Where(x => x["FileName"].ValueAsString() == this.iniFileName && x["Section"].ValueAsString() == currentSection && x["Key"].ValueAsString() == currentKey).IsNotEmpty())
                                    {
                                        throw new AppRuntimeException("Ini file structure contains mutiple keys: \"" + currentKey + "\" in the same section: \"" + currentSection + "\"");
                                    }

                                    var currentValue = line.Substring(currentKey.Length + 1);

                                    // New rows take the proxy fields rather than the old row
                                    // columns, so pending FileName, Action, component and
                                    // directory edits all reach them.
                                    var newRow = table.CreateRow();
                                    newRow["IniFile"].Value = fileName;
                                    newRow["DirProperty"].Value = dirProperty;
                                    newRow["Section"].Value = currentSection;
                                    newRow["Key"].Value = currentKey;
                                    newRow["Value"].Value = currentValue;
                                    newRow["Action"].Value = this.action;
                                    newRow["Component_"].Value = componentFk;
                                    newRow["FileName"].Value = iniFileName;

                                    newRows.Add(newRow);
                                }
                            }
                        }

                        // Text holding only section headers, or only keys outside any section,
                        // yields no rows and ends here.
                        if (newRows.IsEmpty())
                        {
                            throw new AppRuntimeException("Ini file content is formatted incorrectly.");
                        }

                        // Fresh keys are generated for the new rows, with the "_INI" suffix.
                        table.AddRows(newRows, new AddRowSettings { KeyGenerationMode = KeyGenerationMode.GenerateNew, KeySuffix = "_INI" });
                    };

                    ScheduleCommit("Oredered5", action);

                    /* update proxy */
                    iniFile = value;
                    // iniFile is assigned before this call because IniFileValidator reads IniFile
                    // from the sender, not the value passed here.
                    this.SetPropertyWithValidaton(val =>
                    {
                    }, value, nameof(AlwaysTrueIniFileValidationProxy));

                    OnPropertyChanged(nameof(IniFile));
                }
            }
        }
        /// <summary>
        /// Always returns true; it exists to carry the attribute whose IniFileValidator checks the
        /// IniFile text.
        /// </summary>
        [PropertyValidator(nameof(AlwaysTrueIniFileValidationProxy), Validator = typeof(IniFileValidator), Error = "Ini file content is required.")]
        public bool AlwaysTrueIniFileValidationProxy => true;

        /// <summary>
        /// Read-only; dirProperty changes only through SetDirectory or Refresh.
        /// </summary>
        public string DirProperty
        {
            get
            {
                return dirProperty;
            }
        }

        [PropertyValidator(nameof(TargetPath), Validator = typeof(FieldRequiredValidator), Error = "Path is required")]
        public string TargetPath
        {
            get
            {
                return targetPath;
            }
        }

        /// <summary>
        /// Read-only wrapper over the live list, so callers see later changes but must use AddRow
        /// and the other mutators to make them.
        /// </summary>
        public IEnumerable<MsiDataRow> Rows
        {
            get
            {
                return rows.AsReadOnly();
            }
        }

        /// <summary>
        /// Ignores objectToValidate and casts sender to IniFileEditorModel, so it works only on
        /// this model. The text is valid when it is not empty.
        /// </summary>
        private class IniFileValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                return ((IniFileEditorModel)sender).IniFile.IsNotEmpty();
            }
        }
    }
}
