/*
 * View model for one registry detection rule that is edited in a dialog, validated, and turned
 * into either the toolkit's package detection rule or a Microsoft Graph Win32 LOB app registry
 * rule. Method and operator choices come from fixed key/label lists. Changing the value name swaps
 * which method labels are offered. Changing the method swaps the operator list and resets the
 * operator. Edit works on a copy and writes its fields back only when the dialog's primary button
 * is chosen, while Save validates the rule and then shortens a full hive prefix in the key path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.Detection;

internal partial class RegistryDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Long hive prefixes, each with its trailing backslash, mapped to short forms and matched
    /// without regard to case; Save uses it so that "hkey_local_machine\Software\X" becomes
    /// "HKLM\Software\X".
    /// </summary>
    private static readonly Dictionary<string, string> HiveMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "HKEY_LOCAL_MACHINE\\", "HKLM\\" },
        { "HKEY_CURRENT_USER\\", "HKCU\\" },
        { "HKEY_CLASSES_ROOT\\", "HKCR\\" },
        { "HKEY_USERS\\", "HKU\\" },
        { "HKEY_CURRENT_CONFIG\\", "HKCC\\" }
    };

    /// <summary>
    /// Offered when no value name is set. The keys match DetectionMethodsValueCollection one for
    /// one and only the labels differ, so a selected key stays valid when the lists are swapped.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsKeyCollection =
    [
        new("KeyExists", "Key exists"),
        new("KeyDoesNotExist", "Key does not exist"),
        new("StringComparison", "String comparison"),
        new("VersionComparison", "Version comparison"),
        new("IntegerComparison", "Integer comparison")
    ];

    private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsValueCollection =
    [
        new("KeyExists", "Value exists"),
        new("KeyDoesNotExist", "Value does not exist"),
        new("StringComparison", "String comparison"),
        new("VersionComparison", "Version comparison"),
        new("IntegerComparison", "Integer comparison")
    ];

    /// <summary>
    /// The string-comparison method gets only equality and inequality.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> StringOperatorCollection =
    [
        new("Equals", "Equals"),
        new("NotEqualTo", "Not equal to")
    ];

    /// <summary>
    /// Full operator list. Description also looks up operator labels here, which works for string
    /// operators too because its keys include them.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> OperatorCollection =
    [
        new("Equals", "Equals"),
        new("NotEqualTo", "Not equal to"),
        new("GreaterThanOrEqualTo", "Greater than or equal to"),
        new("GreaterThan", "Greater than"),
        new("LessThanOrEqualTo", "Less than or equal to"),
        new("LessThan", "Less than")
    ];

    /// <summary>
    /// NotifyDataErrorInfo validates on every set. KeyPath does not notify Description because the
    /// summary never shows the key path.
    /// </summary>
    [Required(ErrorMessage = "Key path is required.")]
    [ValidRegistryKeyPathSyntax(ErrorMessage = "Remove colon after hive name.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _keyPath;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _valueName;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _selectedDetectionMethod;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _selectedOperator;

    [ValidRegistryDetectionMethod]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _value;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _is32bit;

    /// <summary>
    /// Set only through the copy constructor here; when true it blocks Edit through CanEditRule and
    /// changes DisplayValue.
    /// </summary>
    [ObservableProperty]
    private bool _isPredefinedDetection;

    [ObservableProperty]
    private ImmutableList<KeyValuePair<string, string>> _operators;

    [ObservableProperty]
    private ImmutableList<KeyValuePair<string, string>> _detectionMethods;

    /// <summary>
    /// A new rule starts with key-level method labels, "KeyExists", the full operator list and
    /// "Equals". Fields are written directly, so the changing hooks below do not run.
    /// </summary>
    public RegistryDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _selectedDetectionMethod = DetectionMethodsKeyCollection[0].Key;
        _detectionMethods = DetectionMethodsKeyCollection;
        _operators = OperatorCollection;
        _selectedOperator = OperatorCollection[0].Key;
    }

    /// <summary>
    /// The lists are derived in order, methods from the value name and then operators from the
    /// method, before the selections are assigned. Writing fields directly bypasses the hooks that
    /// would otherwise derive them.
    /// </summary>
    public RegistryDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule rule)
    {
        _dialogManager = dialogManager;
        _keyPath = rule.KeyPath;
        _valueName = rule.ValueName;
        _detectionMethods = GetDetectionMethods(_valueName);
        _selectedDetectionMethod = rule.DetectionMethod;
        _operators = GetOperators(_selectedDetectionMethod);
        _selectedOperator = rule.Operator;
        _value = rule.Value;
        _is32bit = rule.Is32bit;
    }

    /// <summary>
    /// Copy used by Edit. The immutable lists are shared by reference, and IsPredefinedDetection is
    /// copied even though Edit never writes it back.
    /// </summary>
    public RegistryDetectionRule(RegistryDetectionRule self)
    {
        _dialogManager = self._dialogManager;
        _keyPath = self._keyPath;
        _valueName = self._valueName;
        _selectedDetectionMethod = self._selectedDetectionMethod;
        _operators = self._operators;
        _detectionMethods = self._detectionMethods;
        _selectedOperator = self._selectedOperator;
        _value = self._value;
        _is32bit = self._is32bit;
        _isPredefinedDetection = self._isPredefinedDetection;
    }

    public string DisplayValue => IsPredefinedDetection ? "Predefined registry" : "Registry";

    /// <summary>
    /// Builds a " | " joined summary. For example, value name "Version", "VersionComparison",
    /// "GreaterThanOrEqualTo" and "2.0" give "Value Name: Version | Detection method: Version
    /// comparison | Operator: Greater than or equal to | Value: 2.0".
    /// </summary>
    public string Description
    {
        get
        {
            // Include a Value Name if specified, else omit
            var descriptors = new List<string>();

            if (!string.IsNullOrEmpty(ValueName))
            {
                descriptors.Add($"Value Name: {ValueName}");
            }

            // If the selected key is missing from the list, FirstOrDefault returns a default pair
            // whose Value is null, so the label comes out empty.
            descriptors.Add($"Detection method: {DetectionMethods.Where(x => x.Key.Equals(SelectedDetectionMethod)).FirstOrDefault().Value}");

            // Existence checks have no operator or comparison value, so both are left out.
            if (!"KeyExists".Equals(SelectedDetectionMethod) && !"KeyDoesNotExist".Equals(SelectedDetectionMethod))
            {
                descriptors.Add($"Operator: {OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value}");
                if (!string.IsNullOrEmpty(Value))
                {
                    descriptors.Add($"Value: {Value}");
                }
            }

            if (Is32bit)
            {
                descriptors.Add($"32-bit: true");
            }

            return string.Join(" | ", descriptors);
        }
    }

    /// <summary>
    /// Converts the current <see cref="RegistryDetectionRule"/> instance into a <see cref="SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule"/> instance.
    /// </summary>
    /// <returns>
    /// An <see cref="SelraTix.AppDeployToolkit.Detection.IAppDetectionRule"/> instance that represents the registry detection rule,
    /// configured with the current key path, value name, detection method, operator, comparison value, and bitness.
    /// </returns>
    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
    {
        return new SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule {
            KeyPath = this.KeyPath,
            ValueName = this.ValueName,
            DetectionMethod = this.SelectedDetectionMethod,
            Operator = this.SelectedOperator,
            Value = this.Value,
            Is32bit = this.Is32bit
        };
    }

    /// <summary>
    /// Optional Graph properties are set only for non-empty strings, so blanks stay unset instead
    /// of being sent as empty text.
    /// </summary>
    public Win32LobAppRule ToWin32LobAppRule()
    {
        var rule = new Win32LobAppRegistryRule
        {
            RuleType = Win32LobAppRuleType.Detection,
            KeyPath  = KeyPath,
            Check32BitOn64System = Is32bit
        };

        if (!string.IsNullOrEmpty(ValueName))
        {
            rule.ValueName = ValueName;
        }

        if (!string.IsNullOrEmpty(SelectedDetectionMethod))
        {
            rule.OperationType = GetOperationTypeFromString(SelectedDetectionMethod);
        }

        if (!string.IsNullOrEmpty(SelectedOperator))
        {
            rule.Operator = IAppDetectionRule.MapOperator(SelectedOperator);
        }

        if (!string.IsNullOrEmpty(Value))
        {
            rule.ComparisonValue = Value;
        }

        return rule;
    }

    /// <summary>
    /// Any unrecognised method key becomes NotConfigured. A null or empty key never gets here
    /// because the caller checks first.
    /// </summary>
    private static Win32LobAppRegistryRuleOperationType? GetOperationTypeFromString(string detectionMethod) =>
        detectionMethod switch
        {
            "KeyExists" => Win32LobAppRegistryRuleOperationType.Exists,
            "KeyDoesNotExist" => Win32LobAppRegistryRuleOperationType.DoesNotExist,
            "StringComparison" => Win32LobAppRegistryRuleOperationType.String,
            "VersionComparison" => Win32LobAppRegistryRuleOperationType.Version,
            "IntegerComparison" => Win32LobAppRegistryRuleOperationType.Integer,
            _ => Win32LobAppRegistryRuleOperationType.NotConfigured
        };

    private static ImmutableList<KeyValuePair<string, string>> GetOperators(string detectionMethod)
    {
        // Only "StringComparison" narrows the list; every other method, including the existence
        // checks, gets all six operators.
        return detectionMethod == "StringComparison" ? StringOperatorCollection : OperatorCollection;
    }

    private static ImmutableList<KeyValuePair<string, string>> GetDetectionMethods(string valueName)
    {
        // A non-empty value name means the rule checks a value, so the value-oriented labels are
        // used.
        return !string.IsNullOrEmpty(valueName) ? DetectionMethodsValueCollection : DetectionMethodsKeyCollection;
    }

    /// <summary>
    /// Disabled while IsPredefinedDetection is true.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEditRule))]
    private async Task Edit()
    {
        // The dialog edits a copy, so cancelling leaves this rule untouched.
        var clone = new RegistryDetectionRule(this);
        var result = await _dialogManager.ShowDialogAsync(clone);
        
        if (result == ContentDialogResult.Primary)
        {
            KeyPath = clone.KeyPath;
            ValueName = clone.ValueName;
            // The order matters: ValueName first swaps the method list, setting the method then
            // resets the operator, and SelectedOperator is assigned afterwards so the clone's
            // operator replaces that reset.
            SelectedDetectionMethod = clone.SelectedDetectionMethod;
            SelectedOperator = clone.SelectedOperator;
            Value = clone.Value;
            Is32bit = clone.Is32bit;
        }
    }

    private bool CanEditRule()
    {
        return !IsPredefinedDetection;
    }

    [RelayCommand]
    private async Task Save()
    {
        // A null or empty KeyPath fails the Required check, so the StartsWith call below never
        // sees null.
        Validate();
        if (!HasErrors)
        {
            foreach (var (hive, abbreviation) in HiveMap)
            {
                if (this.KeyPath.StartsWith(hive, StringComparison.OrdinalIgnoreCase))
                {
                    this.KeyPath = abbreviation + this.KeyPath[hive.Length..];
                    // Stops after the first matching prefix, so only one hive is replaced.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Runs with the incoming value before the field changes. The previous method key is put back
    /// after the list swap; because both lists share keys, it remains a valid choice.
    /// </summary>
    partial void OnValueNameChanging(string value)
    {
        var selected = SelectedDetectionMethod;
        DetectionMethods = GetDetectionMethods(value);
        SelectedDetectionMethod = selected;
    }

    partial void OnSelectedDetectionMethodChanging(string value)
    {
        // Runs on any method change, including during Edit's copy-back. Resetting to the first
        // operator ("Equals") keeps a numeric operator such as "GreaterThan" from staying selected
        // under string comparison.
        Operators = GetOperators(value);
        SelectedOperator = Operators[0].Key;
    }
}
