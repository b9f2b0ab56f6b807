/*
 * Wraps one file-based detection rule as an editable, validated view model that shows a one-line
 * summary and converts to the deploy toolkit's rule type. It can be built empty with defaults,
 * from an API model, from a toolkit rule, or as a copy of another instance. For the two date
 * methods, the rule's string Value is split into separate Date and Time fields, and the two are
 * joined again for the summary and on export. Edit runs the dialog on a copy and writes the fields
 * back only when the primary button is chosen.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace MasterWrapper.UI.Detection;

internal partial class FileDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
  // All available detection methods.
  private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsCollection =
  [
    new("FileOrFolderExists", "File or folder exists"),
    new("DateModified", "Date modified"),
    new("DateCreated", "Date created"),
    new("VersionComparison", "Version comparison"),
    new("SizeInMB", "Size in MB"),
  ];

  // All available operators for comparing.
  private static readonly ImmutableList<KeyValuePair<string, string>> OperatorCollection =
  [
    new("Equals", "Equals"),
    new("NotEqualTo", "Not equal to"),
    new("GreaterThanOrEqualTo", "Greater than or equal to"),
    new("GreaterThan", "Greater than"),
    new("LessThanOrEqualTo", "Less than or equal to"),
    new("LessThan", "Less than"),
  ];

  /// <summary>
  /// Used only by Edit to show the dialog; the copy constructor passes it on so the edited copy can
  /// open dialogs too.
  /// </summary>
  private readonly IDialogManager _dialogManager;

  // The path e.g. "C:\Program Files\Company\One product"
  [ValidFileDetectionPath]
  [Required(ErrorMessage = "File path is required.")]
  [NotifyDataErrorInfo]
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private string _path;

  // The file or folder name e.g. "product.exe"
  [ValidFileDetectionFileOrFolder]
  [Required(ErrorMessage = "File or folder name is required.")]
  [NotifyDataErrorInfo]
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private string _fileOrFolder;

  // The key (one of five methods) to run against the file or folder specified.
  [Required(ErrorMessage = "Detection method is required.")]
  [NotifyDataErrorInfo]
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private string _selectedDetectionMethod;

  // The key (one of six operators) to run the detection method against.
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private string _selectedOperator;

  // The value to compare the desired property with using the operator.
  [ValidFileDetectionMethod]
  [NotifyDataErrorInfo]
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private string _value;

  // Set to true to use the 32-bit file system.
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private bool _is32bit;

  // The date value used to convert Value to a DateTimeOffset.
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private DateTimeOffset _date;

  // The time value ised to convert Value to a DateTimeOffset.
  [NotifyPropertyChangedFor(nameof(Description))]
  [ObservableProperty]
  private TimeSpan _time;

  public FileDetectionRule(IDialogManager dialogManager)
  {
    _dialogManager = dialogManager;
    // The defaults are the first list entries, "Equals" and "FileOrFolderExists". Path,
    // FileOrFolder and Value stay null, so the Required checks fail until the user fills them in.
    _selectedOperator = OperatorCollection[0].Key;
    _selectedDetectionMethod = DetectionMethodsCollection[0].Key;
    // The date defaults to midnight on January 1 of the current year.
    _date = new DateTime(DateTime.Now.Year, 1, 1);
    _time = new TimeSpan(0, 0, 0, 0);
  }

  public FileDetectionRule(IDialogManager dialogManager, FileDetection rule)
  {
    _dialogManager = dialogManager;
    _path = rule.Path;
    _fileOrFolder = rule.FileOrFolderName;
    _selectedDetectionMethod = rule.Method;
    _selectedOperator = rule.Operator;
    _value = rule.Value;
    // This reads the generated property, which returns _selectedDetectionMethod as set two lines
    // above, so that assignment must come first. A Value that does not parse keeps the default
    // date and time.
    if ((SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated") && DateTimeOffset.TryParse(rule.Value, out var value))
    {
      _date = value;
      // Date keeps the full parsed value, including its time of day; only Date.Date plus Time is
      // ever used, so a Value with a 14:30 time part gives Time 14:30.
      _time = _date.TimeOfDay;
    }
    else
    {
      _date = new DateTime(DateTime.Now.Year, 1, 1);
      _time = new TimeSpan(0, 0, 0, 0);
    }
    _is32bit = rule.Is32BitEnabled ?? false;
  }


  public FileDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.FileDetectionRule rule)
  {
    _dialogManager = dialogManager;
    _path = rule.Path;
    _fileOrFolder = rule.FileOrFolder;
    _selectedDetectionMethod = rule.DetectionMethod;
    _selectedOperator = rule.Operator;
    _value = rule.Value;
    if ((SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated") && DateTimeOffset.TryParse(rule.Value, out var value))
    {
      _date = value;
      _time = _date.TimeOfDay;
    }
    else
    {
      _date = new DateTime(DateTime.Now.Year, 1, 1);
      _time = new TimeSpan(0, 0, 0, 0);
    }
    _is32bit = rule.Is32bit;
  }

  /// <summary>
  /// Copies the backing fields directly, so no change notifications or validation run on the new
  /// instance.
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

  /// <summary>
  /// Instance wrappers over the static lists so a view can bind to them.
  /// </summary>
  public ImmutableList<KeyValuePair<string, string>> DetectionMethods => DetectionMethodsCollection;
  public ImmutableList<KeyValuePair<string, string>> Operators => OperatorCollection;
  public string DisplayValue => "File";
  public string Description
  {
    get
    {
      List<string> descriptions = [
        $"File or folder: {FileOrFolder}",
        $"Detection method: {DetectionMethodsCollection.Where(x => x.Key.Equals(SelectedDetectionMethod)).FirstOrDefault().Value}"
      ];

      // An existence check has no operator or value, so both are left out of the summary.
      if (!("FileOrFolderExists".Equals(SelectedDetectionMethod)))
      {
        descriptions.Add($"Operator: {OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value}");
        if ("DateModified".Equals(SelectedDetectionMethod) || "DateCreated".Equals(SelectedDetectionMethod))
        {
          // The "g" format prints the date and time joined from the two fields.
          descriptions.Add($"Value: {Date.Date + Time:g}");
        }
        else
        {
          descriptions.Add($"Value: {Value}");
        }
      }

      if (Is32bit)
      {
        descriptions.Add("32-bit: true");
      }

      // For example, an existence check on product.exe with 32-bit on reads "File or folder:
      // product.exe | Detection method: File or folder exists | 32-bit: true".
      return string.Join(" | ", descriptions);
    }
  }

  /// <summary>
  /// The operator and value are exported even for an existence check.
  /// </summary>
  public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
  {
    return new SelraTix.AppDeployToolkit.Detection.FileDetectionRule
    {
      Path = Path,
      FileOrFolder = FileOrFolder,
      DetectionMethod = SelectedDetectionMethod,
      Operator = SelectedOperator,
      Value = SelectedDetectionMethod == "DateModified" || SelectedDetectionMethod == "DateCreated" ? (Date.Date + Time).ToString("o") : Value,
      Is32bit = Is32bit,
    };
  }

  [RelayCommand]
  private async Task Edit()
  {
    // Editing a copy leaves this rule unchanged if the dialog is cancelled.
    var cloned = new FileDetectionRule(this);
    var result = await _dialogManager.ShowDialogAsync(cloned);
    if (result == ContentDialogResult.Primary)
    {
      // The public setters are used so that change notifications, Description updates and the
      // attribute-driven validation fire on this instance.
      Path = cloned.Path;
      FileOrFolder = cloned.FileOrFolder;
      SelectedDetectionMethod = cloned.SelectedDetectionMethod;
      SelectedOperator = cloned.SelectedOperator;
      Date = cloned.Date;
      Time = cloned.Time;
      Value = cloned.Value;
      Is32bit = cloned.Is32bit;
    }
  }

  [RelayCommand]
  private async Task Save()
  {
    // Runs the validation attributes on the fields.
    Validate();
  }
}
