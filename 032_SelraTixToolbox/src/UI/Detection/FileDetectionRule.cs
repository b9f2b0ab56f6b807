/*
 * Holds one file-system detection rule that the user edits in the UI. Its observable fields carry
 * validation attributes, and every change re-raises Description so the one-line summary refreshes.
 * A rule starts blank or from a toolkit FileDetectionRule, and it leaves through
 * ToPackageInfoDetectionRule or ToWin32LobAppRule. For the date methods, both outputs build the
 * comparison value from Date's calendar day plus Time rather than from Value. Edit works on a copy
 * shown in a dialog and copies the fields back only when the primary button is chosen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.Detection;

internal partial class FileDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
    /// <summary>
    /// Used by Edit to show the dialog, and handed on to the copy so the copy can show dialogs too.
    /// </summary>
    private readonly IDialogManager _dialogManager;

    [Required(ErrorMessage = "File path is required.")]
    [ValidFileDetectionPath]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _path;

    [Required(ErrorMessage = "File or folder name is required.")]
    [ValidFileDetectionFileOrFolder]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _fileOrFolder;

    [Required(ErrorMessage = "Detection method is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _selectedDetectionMethod;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _selectedOperator;

    /// <summary>
    /// Holds the version or size to compare against; for DateModified and DateCreated it is ignored
    /// on output, and Date and Time are used instead.
    /// </summary>
    [ValidFileDetectionMethod]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _value;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _is32bit;

    /// <summary>
    /// Only the calendar day of this value is used on output; the time of day comes from Time.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private DateTimeOffset _date;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private TimeSpan _time;

    /// <summary>
    /// Each Key is the string that is stored, compared and mapped, and each Value is the label
    /// shown; the entry at index 0 becomes the default for a new rule.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsCollection =
    [
        new("FileOrFolderExists", "File or folder exists"),
        new("DateModified", "Date modified"),
        new("DateCreated", "Date created"),
        new("VersionComparison", "Version comparison"),
        new("SizeInMB", "Size in MB")
    ];

    private static readonly ImmutableList<KeyValuePair<string, string>> OperatorCollection =
    [
        new("Equals", "Equals"),
        new("NotEqualTo", "Not equal to"),
        new("GreaterThanOrEqualTo", "Greater than or equal to"),
        new("GreaterThan", "Greater than"),
        new("LessThanOrEqualTo", "Less than or equal to"),
        new("LessThan", "Less than")
    ];

    public FileDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _selectedOperator = OperatorCollection[0].Key;
        _selectedDetectionMethod = DetectionMethodsCollection[0].Key;
        // Path, FileOrFolder and Value stay unset, so the Required checks flag them once
        // validation runs.
        _date = new DateTime(DateTime.Now.Year, 1, 1);
        _time = new TimeSpan(0, 0, 0);
    }

    public FileDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.FileDetectionRule rule)
    {
        _dialogManager = dialogManager;
        _path = rule.Path;
        _fileOrFolder = rule.FileOrFolder;
        _selectedDetectionMethod = rule.DetectionMethod;
        _selectedOperator = rule.Operator;
        _value = rule.Value;

        // Value is parsed only for the date methods; if parsing fails, or the method is not a date
        // method, the defaults below apply and Value is kept as it is.
        if ((SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated") &&
           DateTimeOffset.TryParse(rule.Value, out DateTimeOffset parsedDate))
        {
            _date = parsedDate;
            // The time of day is split into Time because the outputs recombine Date.Date with
            // Time, which drops the time part stored in _date.
            _time = _date.TimeOfDay;
        }
        else
        {
            _date = new DateTime(DateTime.Now.Year, 1, 1);
            _time = new TimeSpan(0, 0, 0);
        }

        _is32bit = rule.Is32bit;
    }

    /// <summary>
    /// Copies the backing fields directly, so no change notifications or validations fire while
    /// Edit builds its working copy.
    /// </summary>
    public FileDetectionRule(FileDetectionRule self)
    {
        _dialogManager = self._dialogManager;
        _path = self._path;
        _fileOrFolder = self._fileOrFolder;
        _selectedDetectionMethod = self._selectedDetectionMethod;
        _selectedOperator = self._selectedOperator;
        _value = self._value;
        _date = self._date;
        _time = self._time;
        _is32bit = self._is32bit;
    }

    public ImmutableList<KeyValuePair<string, string>> DetectionMethods => DetectionMethodsCollection;

    public ImmutableList<KeyValuePair<string, string>> Operators => OperatorCollection;

    public string DisplayValue => "File";

    /// <summary>
    /// Joins the parts with " | ", for example "File or folder: a.exe | Detection method: Version
    /// comparison | Operator: Equals | Value: 1.2". An unknown key yields the default pair, whose
    /// null Value prints as an empty label.
    /// </summary>
    public string Description
    {
        get
        {
            List<string> parts =
            [
                $"File or folder: {FileOrFolder}",
                $"Detection method: {DetectionMethodsCollection.Where(x => x.Key.Equals(SelectedDetectionMethod)).FirstOrDefault().Value}",
            ];

            // The exists check has no operator or value, so only the name and method are listed.
            if (string.Equals("FileOrFolderExists", SelectedDetectionMethod) is false)
            {
                parts.Add($"Operator: {OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value}");

                if (SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated")
                {
                    // Date.Date gives a DateTime, and adding Time gives the full moment, formatted
                    // with "g" as a short date and time in the current culture.
                    parts.Add($"Value: {Date.Date + Time:g}");
                }
                else
                {
                    parts.Add($"Value: {Value}");
                }
            }

            if (Is32bit)
            {
                parts.Add($"32-bit: true");
            }

            return string.Join(" | ", parts);
        }
    }

    /// <inheritdoc/>
    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
    {
        // For the date methods the value is written in round-trip "o" format; because Date.Date
        // carries no offset, no offset appears in the string.
        return new SelraTix.AppDeployToolkit.Detection.FileDetectionRule
        {
            Path = Path,
            FileOrFolder = FileOrFolder,
            DetectionMethod = SelectedDetectionMethod,
            Operator = SelectedOperator,
            Value = SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated" ? (Date.Date + Time).ToString("o") : Value,
            Is32bit = Is32bit
        };
    }

    /// <inheritdoc/>
    public Microsoft.Graph.Beta.Models.Win32LobAppRule ToWin32LobAppRule()
    {
        // Optional fields below are set only when non-empty, so blank inputs leave the Graph
        // properties unset.
        Microsoft.Graph.Beta.Models.Win32LobAppFileSystemRule rule = new()
        {
            RuleType = Microsoft.Graph.Beta.Models.Win32LobAppRuleType.Detection,
            Path = Path,
            Check32BitOn64System = Is32bit,
        };

        if (string.IsNullOrEmpty(FileOrFolder) is false)
        {
            rule.FileOrFolderName = FileOrFolder;
        }

        if (string.IsNullOrEmpty(SelectedDetectionMethod) is false)
        {
            rule.OperationType = MapDetectionMethodToOperationType(SelectedDetectionMethod);
        }

        if (string.IsNullOrEmpty(SelectedOperator) is false)
        {
            // SelectedOperator defaults to "Equals", so an operator is normally sent even for the
            // exists method.
            rule.Operator = IAppDetectionRule.MapOperator(SelectedOperator);
        }

        string comparisonValue = SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated" ? (Date.Date + Time).ToString("o") : Value;
        if (string.IsNullOrEmpty(comparisonValue) is false)
        {
            rule.ComparisonValue = comparisonValue;
        }

        return rule;
    }

    /// <summary>
    /// An unknown key maps to null, which leaves OperationType null on the rule.
    /// </summary>
    private static Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType? MapDetectionMethodToOperationType(string detectionMethod)
    {
        return detectionMethod switch
        {
            "FileOrFolderExists" => Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType.Exists,
            "DateModified" => Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType.ModifiedDate,
            "DateCreated" => Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType.CreatedDate,
            "VersionComparison" => Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType.Version,
            "SizeInMB" => Microsoft.Graph.Beta.Models.Win32LobAppFileSystemOperationType.SizeInMB,
            _ => null
        };
    }

    [RelayCommand]
    private async Task Edit()
    {
        // Editing a copy means a cancelled dialog leaves this rule untouched.
        FileDetectionRule clone = new(this);

        if (await _dialogManager.ShowDialogAsync(clone) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            // Assigning through the properties raises change notifications and refreshes
            // Description for each field.
            Path = clone.Path;
            FileOrFolder = clone.FileOrFolder;
            SelectedDetectionMethod = clone.SelectedDetectionMethod;
            SelectedOperator = clone.SelectedOperator;
            Date = clone.Date;
            Time = clone.Time;
            Value = clone.Value;
            Is32bit = clone.Is32bit;
        }
    }

    [RelayCommand]
    private Task Save()
    {
        // Runs the base class validation; the command itself finishes at once.
        Validate();
        return Task.CompletedTask;
    }
}
