/*
 * Edits one INI file held as a group of table rows that share the file name, component, action and
 * directory, with each row holding one section, key and value. Init reads the shared values from
 * the first row and renders all rows as INI text. Each commit command validates its property, then
 * passes a write-back action to ScheduleCommit. ScheduleCommit either runs that action at once or
 * stores it in CommitQueue under the property name until Commit runs the stored actions in key
 * order. The content commit parses the edited text back into rows: it reuses rows matched by
 * section and key, creates new ones and deletes those no longer listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.UI.IniFiles;

public class IniFileEditorModel : GenericSmartUIEditorModel
{
    /// <summary>
    /// The rows of the edited file; shared values come from the first one, and the content commit
    /// adds and deletes table rows without changing this list itself.
    /// </summary>
    private readonly List<MsiDataRow> _rows;

    #region Ini file model

    private string _fileName;
    private string? _componentFk;
    private int? _action;
    private string? _dirProperty;
    private string? _targetPath;
    private string _iniFileContent;

    #endregion

    public IniFileEditorModel(MsiDataRow row) : base(null)
    {
        // Wraps the single row so the rest of the class always works on a list.
        _rows = row.ToSingletonList();

        // Init fills the backing fields directly, so no validation or change notification happens
        // during construction.
        Init();

        CommitFileNameCommand = new CommandDelegate(CommitFileName);
        CommitComponentFkCommand = new CommandDelegate(CommitComponentFk);
        CommitActionCommand = new CommandDelegate(CommitAction);
        CommitIniFileContentCommand = new CommandDelegate(CommitIniFileContent);
    }

    public IniFileEditorModel(List<MsiDataRow> rows) : base(null)
    {
        _rows = rows;

        Init();

        CommitFileNameCommand = new CommandDelegate(CommitFileName);
        CommitComponentFkCommand = new CommandDelegate(CommitComponentFk);
        CommitActionCommand = new CommandDelegate(CommitAction);
        CommitIniFileContentCommand = new CommandDelegate(CommitIniFileContent);
    }

    public ICommand CommitFileNameCommand { get; }

    public ICommand CommitComponentFkCommand { get; }

    public ICommand CommitActionCommand { get; }

    public ICommand CommitIniFileContentCommand { get; }

    [PropertyValidator(nameof(FileName),
        Validator = typeof(FieldRequiredValidator),
        Error = "File name is required.",
        UpdateSourceOnError = true)]
    public string FileName
    {
        get => _fileName;
        set
        {
            SetPropertyWithValidaton(ref _fileName, value, nameof(FileName));
            GenerateComponentName();
        }
    }

    [PropertyValidator(nameof(ComponentFk),
        Validator = typeof(FieldRequiredValidator),
        Error = "Component is required",
        UpdateSourceOnError = true)]
    public string? ComponentFk
    {
        get => _componentFk;
        set => SetPropertyWithValidaton(ref _componentFk, value, nameof(ComponentFk));
    }

    [PropertyValidator(nameof(Action),
        Validator = typeof(FieldRequiredValidator),
        Error = "Action is required.",
        UpdateSourceOnError = true)]
    public int? Action
    {
        get => _action;
        set => SetPropertyWithValidaton(ref _action, value, nameof(Action));
    }

    [PropertyValidator(nameof(IniFileContent),
        Validator = typeof(FieldRequiredValidator),
        Error = "INI file content is required.",
        UpdateSourceOnError = true)]
    public string IniFileContent
    {
        get => _iniFileContent;
        set
        {
            // Lines are checked only when the text differs from the stored value; a throw here
            // leaves _iniFileContent unchanged because the assignment comes after.
            if (_iniFileContent != value)
            {
                string[] lines = value.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                // Text without a newline splits into one element and is rejected even when that
                // line is valid, so "[s]" alone throws.
                if (lines.Length == 1)
                {
                    throw new AppRuntimeException("Ini file structure contains illegal line: \"" + lines[0] + "\"");
                }

                foreach (string line in lines)
                {
                    // A line passes if it is a whole-line section with at least one character
                    // between the brackets, has a character on each side of some '=', or is only
                    // whitespace; "a=" and "[]" both throw.
                    Match sectionMatch = Regex.Match(line, "^\\[.+\\]$", RegexOptions.IgnoreCase);
                    Match keyValueMatch = Regex.Match(line, ".+\\=.+", RegexOptions.IgnoreCase);
                    string lineWithoutSpace = Regex.Replace(line, "\\s+", string.Empty);

                    if (!sectionMatch.Success && !keyValueMatch.Success && lineWithoutSpace.Length > 0)
                    {
                        throw new AppRuntimeException("Ini file structure contains illegal line: \"" + line + "\"");
                    }
                }
            }

            SetPropertyWithValidaton(ref _iniFileContent, value, nameof(IniFileContent));
        }
    }

    public string? DirProperty => _dirProperty;

    [PropertyValidator(nameof(TargetPath),
        Validator = typeof(FieldRequiredValidator),
        Error = "Path is required")]
    public string? TargetPath => _targetPath;

    public IEnumerable<MsiDataRow> Rows => _rows.AsReadOnly();

    /// <summary>
    /// True only while the content commit deletes and adds table rows; the finally block resets it
    /// even if those calls throw.
    /// </summary>
    public bool InFileContentUpdating { get; private set; }

    public override void Refresh()
    {
        // Overwrites every field from the current first row, dropping edits still held in the
        // fields; actions already in CommitQueue stay queued.
        Init();

        base.Refresh();
    }

    public override void ScheduleCommit(string columnName, Action action)
    {
        // Changes are deferred while any row is not yet in its table, and a later action for the
        // same column replaces the earlier one because the queue is keyed by name. With every row
        // added, or no rows at all, the action runs now.
        if (_rows.Where(x => !x.AddedToTable).Any())
        {
            CommitQueue[columnName] = action;
        }
        else
        {
            action.Invoke();
        }
    }

    public void AddRow(MsiDataRow row)
    {
        _rows.Add(row);
        // SetProperty writes the field without going through the IniFileContent setter, so the
        // re-rendered text skips the line checks.
        SetProperty(ref _iniFileContent, GetIniFileContent(), nameof(IniFileContent));
    }

    public void AddRows(IEnumerable<MsiDataRow> rows)
    {
        _rows.AddRange(rows);
        SetProperty(ref _iniFileContent, GetIniFileContent(), nameof(IniFileContent));
    }


    public void RemoveRow(MsiDataRow row)
    {
        _rows.Remove(row);
        SetProperty(ref _iniFileContent, GetIniFileContent(), nameof(IniFileContent));
    }

    public void RemoveRows(IEnumerable<MsiDataRow> rows)
    {
        foreach (MsiDataRow row in rows)
        {
            _rows.Remove(row);
        }

        SetProperty(ref _iniFileContent, GetIniFileContent(), nameof(IniFileContent));
    }

    public void ReplaceRow(MsiDataRow rowToReplace, MsiDataRow newRow)
    {
        // rowToReplace must be in the list, since otherwise IndexOf returns -1 and Insert throws;
        // reinserting at the same index keeps the rendered key order.
        int rowIndex = _rows.IndexOf(rowToReplace);
        _rows.Remove(rowToReplace);
        _rows.Insert(rowIndex, newRow);

        SetProperty(ref _iniFileContent, GetIniFileContent(), nameof(IniFileContent));
    }

    public void SetDirectory(DirectoryTreeNode node)
    {
        // The database work is deferred, while the two fields below change at once so DirProperty
        // and TargetPath show the choice before any commit.
        ScheduleCommit(nameof(DirProperty), () =>
        {
            MsiDataTable? table = MsiDatabaseManager.GetDatabase().FindTable("Directory");

            // Also true when there is no Directory table, in which case InsertNewDirectory creates
            // it.
            if (table?.FindRows().Where("Directory", node.Directory).GetSingleResult() == null)
            {
                InsertNewDirectory(table, node.Directory, node.DirectoryParent, node.DefaultDir);
            }

            // Iterates a copy so the list may change while values are written without breaking
            // enumeration.
            foreach (MsiDataRow row in _rows.ToList())
            {
                row["DirProperty"].Value = node.Directory;
            }
        });

        SetProperty(ref _dirProperty, node.Directory, nameof(DirProperty));
        SetPropertyWithValidaton(ref _targetPath, node.MsiTargetPath, nameof(TargetPath));
    }

    public void Commit()
    {
        // Sorting by key places "Z_IniFileContent" after FileName, ComponentFk, Action and
        // DirProperty.
        foreach (Action action in CommitQueue.OrderBy(x => x.Key).Select(x => x.Value).ToList())
        {
            action.Invoke();
        }

        // Clearing comes after the loop, so if an action throws, the whole queue, including
        // actions already run, is kept.
        CommitQueue.Clear();
    }

    private void Init()
    {
        // With no rows the row values read as null and the content renders empty.
        MsiDataRow? firstRow = _rows.FirstOrDefault();
        _fileName = DbFileNameUtils.GetTargetName(firstRow?["FileName"].ValueAsString(), false);
        _componentFk = firstRow?["Component_"].ValueAsString();

        _action = firstRow?["Action"].Value.ToNullableInt();

        _dirProperty = firstRow?["DirProperty"].ValueAsString();

        FileEditorViewModel editorViewModel = DependencyManager.Find<FileEditorViewModel>();
        // The target path is looked up in the shared file editor's directory tree rather than read
        // from the rows.
        _targetPath = editorViewModel.DirectoryTree.GetMsiTargetPathForDirectory(_dirProperty);

        _iniFileContent = GetIniFileContent();
    }

    private MsiDataRow InsertNewDirectory(MsiDataTable? dirTable, string? key, string? parentDir, string? defaultDir)
    {
        if (dirTable == null)
        {
            dirTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
        }

        var row = dirTable.CreateRow();
        row["Directory"].Value = key;
        row["Directory_Parent"].Value = parentDir;

        // Predefined directory keys keep DefaultDir as given; other keys get it formatted with a
        // short-name generator over the Directory column.
        if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
        {
            row["DefaultDir"].Value = DbFileNameUtils.FormatFileName(defaultDir, new ShortNameGenerator(dirTable, "Directory"));
        }
        else
        {
            row["DefaultDir"].Value = defaultDir;
        }

        dirTable.AddRow(row);

        // A newly created table is attached to the database only after its first row is added.
        if (!dirTable.AddedToDatabase)
        {
            MsiDatabaseManager.GetDatabase().AddTable(dirTable);
        }

        return row;
    }

    private string GetIniFileContent()
    {
        var iniFileContent = new StringBuilder(string.Empty);

        // Sections keep the order they are first met and rows with an empty section are left out;
        // rows (s1,a,1), (s2,b,2), (s1,c,3) render as "[s1]", "a=1", "c=3", "[s2]", "b=2", one per
        // line.
        var distinctSectionNames = _rows?
            .Where(x => x["Section"].ValueAsString().IsNotEmpty())
            .Select(x => x["Section"].ValueAsString())
            .Distinct()
            .ToList();

        foreach (string section in distinctSectionNames)
        {
            iniFileContent.AppendLine("[" + section + "]");

            var sectionRows = _rows.Where(x => x["Section"].ValueAsString() == section).ToList();

            foreach (var sectionRow in sectionRows)
            {
                // AppendLine uses Environment.NewLine, the separator the setter and the content
                // commit split on.
                iniFileContent.AppendLine(sectionRow["Key"].ValueAsString() + "=" + sectionRow["Value"].ValueAsString());
            }
        }

        return iniFileContent.SafeToString();
    }

    private void CommitFileName()
    {
        ValidateProperty(nameof(FileName));

        if (GetErrors(nameof(FileName)).IsNotEmpty())
        {
            return;
        }

        ScheduleCommit(nameof(FileName), () =>
        {
            // The rename is skipped if the target name is unchanged.
            string currentName = DbFileNameUtils.GetTargetName(_rows.FirstOrDefault()?["FileName"].ValueAsString(), false);

            // Comparing with the first row's current target name means retyping the same name
            // writes nothing.
            if (string.Equals(_fileName, currentName))
            {
                return;
            }

            if (_rows.IsNotEmpty())
            {
                ShortNameGenerator shortNameGenerator = new ShortNameGenerator(_rows.First().Table, "DefaultDir");
                // The name is formatted once and the same value written to every row so all rows
                // name one file.
                string formatted = DbFileNameUtils.FormatFileName(_fileName, shortNameGenerator);

                foreach (MsiDataRow row in _rows.ToList())
                {
                    row["FileName"].Value = formatted;
                }
            }
        });
    }

    private void CommitComponentFk()
    {
        ValidateProperty(nameof(ComponentFk));

        if (GetErrors(nameof(ComponentFk)).IsNotEmpty())
        {
            return;
        }

        ScheduleCommit(nameof(ComponentFk), () =>
        {
            // An empty component is written as is; otherwise a missing Component row is inserted
            // first so the rows refer to an existing component.
            if (_componentFk.IsNotEmpty())
            {
                MsiDataTable? tableComponent = MsiDatabaseManager.GetDatabase().FindTable("Component");

                if (tableComponent?.FindRows().Where("Component", ComponentFk).GetSingleResult() == null)
                {
                    MsiDatabaseUtils.InsertNewComponent(_componentFk, 0);
                }
            }

            foreach (MsiDataRow row in _rows.ToList())
            {
                row["Component_"].Value = _componentFk;
            }
        });
    }

    private void CommitAction()
    {
        ValidateProperty(nameof(Action));

        if (GetErrors(nameof(Action)).IsNotEmpty())
        {
            return;
        }

        ScheduleCommit(nameof(Action), () =>
        {
            foreach (MsiDataRow row in _rows.ToList())
            {
                row["Action"].Value = _action;
            }
        });
    }

    private void CommitIniFileContent()
    {
        ValidateProperty(nameof(IniFileContent));

        if (GetErrors(nameof(IniFileContent)).IsNotEmpty())
        {
            return;
        }

        // Important: ensure this change is committed after the others since
        // we need other properties such as file name, dirProperty, for ini file
        ScheduleCommit("Z_IniFileContent", () =>
        {
            // If the current rows render to the same text, nothing was edited and the table is
            // left alone.
            if (GetIniFileContent().Equals(_iniFileContent))
            {
                return;
            }

            // Needs at least one row, since the table comes from the first row; new rows go into
            // that same table.
            MsiDataTable? iniFileTable = _rows.First().Table;
            var iniFileShortNameGenerator = new ShortNameGenerator(iniFileTable, "DefaultDir");
            var iniFileUniqueKeyGenerator = new UniqueColumnValueGenerator(iniFileTable, "IniFile", "_INI");
            // Reuses the first row's stored FileName so new rows match it, and formats the edited
            // name only when that is empty.
            var fileName = _rows.First()["FileName"].ValueAsString();

            if (fileName.IsEmpty())
            {
                fileName = DbFileNameUtils.FormatFileName(_fileName, iniFileShortNameGenerator);
            }

            int totalRows = 0;
            // Only rows already in the table can be matched, reused or deleted.
            List<MsiDataRow> rowsCopy = _rows.Where(row => row.AddedToTable).ToList();
            string activeSectionName = string.Empty;
            string[] lines = _iniFileContent.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            var iniFileRows = new List<MsiDataRow>();

            foreach (string line in lines)
            {
                bool isSectionLine = line.StartsWith("[") && line.EndsWith("]");
                // Lines with '=' before any section line are ignored, as are blank and other
                // lines.
                bool isKeyValueLine = line.Contains("=") && activeSectionName != string.Empty;

                if (isSectionLine)
                {
                    // Takes the text between the brackets: "[Main]" gives "Main".
                    activeSectionName = line.Substring(1, line.Length - 2);

                    continue;
                }

                if (!isKeyValueLine)
                {
                    continue;
                }

                totalRows++;

                // The key is the text before the first '='. The value is the text after it, so
                // "a=a=1" gives the value "a=1".
                string? key = line.Split(new[] { "=" }, StringSplitOptions.None)[0];
                string value = line.Substring(key.Length + 1);

                // If a section and key appear twice, the same row is found twice and the later
                // line's values win.
                MsiDataRow existingRow = FindRow(activeSectionName, key, rowsCopy);

                // Create row if not created yet
                if (existingRow == null)
                {
                    existingRow = iniFileTable.CreateRow();
                    // New keys are built from the edited file name through the generator with the
                    // "_INI" suffix so they stay unique in the table.
                    existingRow["IniFile"].Value = iniFileUniqueKeyGenerator.GenerateUniqueFor(_fileName);
                }

                existingRow["FileName"].Value = fileName;
                existingRow["DirProperty"].Value = _dirProperty;
                existingRow["Section"].Value = activeSectionName;
                existingRow["Key"].Value = key;
                existingRow["Value"].Value = value;
                existingRow["Action"].Value = _action;
                existingRow["Component_"].Value = _componentFk;

                iniFileRows.Add(existingRow);
            }

            // Thrown before any table change, so text with no key line under a section leaves the
            // table as it was.
            if (totalRows == 0)
            {
                throw new AppRuntimeException("Ini file content is formatted incorrectly.");
            }

            List<MsiDataRow> rowsToAdd = iniFileRows.Where(row => !row.AddedToTable).ToList();
            // Any table row whose section and key no longer appear in the text is deleted.
            List<MsiDataRow> rowsToDelete = rowsCopy.Except(iniFileRows).ToList();

            try
            {
                InFileContentUpdating = true;

                iniFileTable.DeleteRows(rowsToDelete);

                // Deletions run before additions, and the settings ask for a unique "_INI" suffix
                // when keys are generated.
                iniFileTable.AddRows(rowsToAdd, new AddRowSettings
                {
                    KeyGenerationMode = KeyGenerationMode.AddUniqueSuffix,
                    KeySuffix = "_INI",
                });
            }
            finally
            {
                InFileContentUpdating = false;
            }

            if (!iniFileTable.AddedToDatabase)
            {
                iniFileTable.Database.AddTable(iniFileTable);
            }
        });
    }

    private void GenerateComponentName()
    {
        // Acts only while every row is new; once any row is in a table the component stays as
        // chosen.
        if (Rows.Any(row => row.AddedToTable))
        {
            return;
        }

        MsiDataTable componentTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component") ??
                                      MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Component");

        // An existing component name is kept; otherwise a unique key is built from the file name
        // with "_C" and committed like a user edit.
        if (componentTable.FindRows().Where("Component", ComponentFk).GetSingleResult() == null)
        {
            ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", _fileName, "_C");

            CommitComponentFk();
        }
    }

    private static MsiDataRow FindRow(string section, string key, List<MsiDataRow> rowsCopy)
    {
        // Section and key are compared with exact, case-sensitive string equality.
        return rowsCopy
            .Where(r => section.Equals(r["Section"].ValueAsString()))
            .Where(r => key.Equals(r["Key"].ValueAsString()))
            .FirstOrDefault();
    }

    private class IniFileValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            return ((IniFileEditorModel)sender).IniFileContent.IsNotEmpty();
        }
    }
}
