/*
 * A view model for one registry detection rule, edited in a dialog, holding key path, value name,
 * detection method, operator, comparison value and a 32-bit flag. It is built empty, from an API
 * registry detection model, from a toolkit rule, or as a copy of another instance, and
 * ToPackageInfoDetectionRule turns it back into a toolkit rule. Generated observable properties
 * refresh Description when they change. Changing the value name swaps the method labels, and
 * changing the method rebuilds the operator list. Edit works on a copy and writes it back only on
 * a primary dialog result, and Save validates and then shortens long hive prefixes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using AppDetectionRule = SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule;

namespace MasterWrapper.UI.Detection;

internal partial class RegistryDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
    /// <summary>
    /// Case-insensitive map used by Save, e.g. "HKEY_LOCAL_MACHINE\Software\X" becomes
    /// "HKLM\Software\X"; keys end in a backslash, so a bare "HKEY_LOCAL_MACHINE" is left as it is.
    /// </summary>
    private static readonly Dictionary<string, string> HiveMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "HKEY_LOCAL_MACHINE\\", "HKLM\\" },
        { "HKEY_CURRENT_USER\\", "HKCU\\" },
        { "HKEY_CLASSES_ROOT\\", "HKCR\\" },
        { "HKEY_USERS\\", "HKU\\" },
        { "HKEY_CURRENT_CONFIG\\", "HKCC\\" }
    };
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Same keys as DetectionMethodsValueCollection with key-oriented labels, so switching lists
    /// keeps any selected key valid; index 0 is the default method.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsKeyCollection =
    [
        new("KeyExists", "Key exists"),
        new("KeyDoesNotExist", "Key does not exist"),
        new("StringComparison", "String comparison"),
        new("VersionComparison", "Version comparison"),
        new("IntegerComparison", "Integer comparison"),
    ];

    private static readonly ImmutableList<KeyValuePair<string, string>> DetectionMethodsValueCollection =
    [
        new("KeyExists", "Value exists"),
        new("KeyDoesNotExist", "Value does not exist"),
        new("StringComparison", "String comparison"),
        new("VersionComparison", "Version comparison"),
        new("IntegerComparison", "Integer comparison"),
    ];

    /// <summary>
    /// String comparisons offer only the two equality operators.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> StringOperatorCollection =
    [
        new("Equals", "Equals"),
        new("NotEqualTo", "Not equal to")
    ];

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
    /// A new rule starts with "KeyExists" and "Equals" selected, while key path, value name and
    /// value stay null.
    /// </summary>
    public RegistryDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _selectedDetectionMethod = DetectionMethodsKeyCollection[0].Key;
        _detectionMethods = DetectionMethodsKeyCollection.ToList();
        _operators = OperatorCollection.ToList();
        _selectedOperator = OperatorCollection[0].Key;
    }

    /// <summary>
    /// Backing fields are set directly, so the changing hooks do not run and the stored operator is
    /// not reset to Operators[0]; the method list is picked from the value name first, and a null
    /// Is32BitEnabled becomes false.
    /// </summary>
    public RegistryDetectionRule(IDialogManager dialogManager, SelraTix.Blueprints.Api.Models.RegistryDetection rule)
    {
        _dialogManager = dialogManager;
        _keyPath = rule.KeyPath;
        _valueName = rule.ValueName;
        _detectionMethods = GetDetectionMethods(_valueName);
        _selectedDetectionMethod = rule.Method;
        _operators = GetOperators(_selectedDetectionMethod);
        _selectedOperator = rule.Operator;
        _value = rule.Value;
        _is32bit = rule.Is32BitEnabled.GetValueOrDefault();
    }

    /// <summary>
    /// Same field-level setup as the API constructor, taking values from a toolkit rule.
    /// </summary>
    public RegistryDetectionRule(IDialogManager dialogManager, AppDetectionRule rule)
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
    /// Used by Edit; the operator and method lists are assigned by reference, so copy and source
    /// share those list objects until one replaces them.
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

    public string Description
    {
        get
        {
            List<string> descriptions = [];

            if (!string.IsNullOrEmpty(ValueName))
            {
                descriptions.Add($"Value Name: {ValueName}");
            }

            // If the selected key is not in the list, FirstOrDefault yields a default pair whose
            // null Value prints as empty text.
            descriptions.Add($"Detection method: {DetectionMethods.Where(x => x.Key.Equals(SelectedDetectionMethod)).FirstOrDefault().Value}");

            // Operator and value matter only for the three comparison methods; the operator label
            // comes from the full six-entry collection, which also holds both string-operator
            // keys.
            if (!"KeyExists".Equals(SelectedDetectionMethod) && !"KeyDoesNotExist".Equals(SelectedDetectionMethod))
            {
                descriptions.Add($"Operator: {OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value}");

                if (!string.IsNullOrEmpty(Value))
                {
                    descriptions.Add($"Value: {Value}");
                }
            }

            if (Is32bit)
            {
                descriptions.Add("32-bit: true");
            }

            // E.g. value "Version", VersionComparison, GreaterThanOrEqualTo, "1.2" gives "Value
            // Name: Version | Detection method: Version comparison | Operator: Greater than or
            // equal to | Value: 1.2".
            return string.Join(" | ", descriptions);
        }
    }

    /// <summary>
    /// IsPredefinedDetection is not carried into the toolkit rule.
    /// </summary>
    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
    {
        return new AppDetectionRule
        {
            KeyPath = KeyPath,
            ValueName = ValueName,
            DetectionMethod = SelectedDetectionMethod,
            Operator = SelectedOperator,
            Value = Value,
            Is32bit = Is32bit
        };
    }

    /// <summary>
    /// Changes also refresh SwitchHiveText, whose caption depends on the prefix.
    /// </summary>
    [Required(ErrorMessage = "Key path is required.")]
    [ValidRegistryKeyPathSyntax(ErrorMessage = "Remove colon after hive name.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [NotifyPropertyChangedFor(nameof(SwitchHiveText))]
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

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _is32bit;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _isPredefinedDetection;

    [ObservableProperty]
    private List<KeyValuePair<string, string>> _operators;

    [ObservableProperty]
    private List<KeyValuePair<string, string>> _detectionMethods;

    /// <summary>
    /// Swaps only the first four characters of short-form paths, e.g. "hklm\Software" becomes
    /// "HKCU\Software"; long forms and other hives are unchanged.
    /// </summary>
    [RelayCommand]
    private void SwitchHive()
    {
        if (KeyPath != null && KeyPath.StartsWith("HKLM", StringComparison.OrdinalIgnoreCase))
        {
            KeyPath = "HKCU" + KeyPath[4..];
        }
        else if (KeyPath != null && KeyPath.StartsWith("HKCU", StringComparison.OrdinalIgnoreCase))
        {
            KeyPath = "HKLM" + KeyPath[4..];
        }
    }

    public string SwitchHiveText => KeyPath != null && KeyPath.StartsWith("HKLM", StringComparison.OrdinalIgnoreCase)
        ? "Switch to HKCU"
        : "Switch to HKLM";

    /// <summary>
    /// The dialog edits a copy, so cancelling leaves this rule untouched.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEditRule))]
    private async Task Edit()
    {
        RegistryDetectionRule clone = new(this);
        if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
        {
            // Order matters: SelectedDetectionMethod resets the operator to the first entry when
            // it changes, so SelectedOperator must be assigned after it, and ValueName goes first
            // because it rebuilds the method list.
            KeyPath = clone.KeyPath;
            ValueName = clone.ValueName;
            SelectedDetectionMethod = clone.SelectedDetectionMethod;
            SelectedOperator = clone.SelectedOperator;
            Value = clone.Value;
            Is32bit = clone.Is32bit;
        }
    }

    private bool CanEditRule() => !IsPredefinedDetection;

    /// <summary>
    /// Validate runs every validation attribute; with no errors, Required guarantees KeyPath is not
    /// null before StartsWith.
    /// </summary>
    [RelayCommand]
    private async Task Save()
    {
        Validate();
        if (!HasErrors)
        {
            foreach (var (oldPrefix, newPrefix) in HiveMap)
            {
                // Only the first matching prefix is rewritten, and each assignment raises KeyPath
                // change notifications again.
                if (KeyPath.StartsWith(oldPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    KeyPath = newPrefix + KeyPath[oldPrefix.Length..];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// StringComparison gets two operators, every other method gets six; both are fresh copies, and
    /// neither is empty, so Operators[0] exists.
    /// </summary>
    private List<KeyValuePair<string, string>> GetOperators(string detectionMethod)
    {
        return detectionMethod switch
        {
            "StringComparison" => StringOperatorCollection.ToList(),
            _ => OperatorCollection.ToList()
        };
    }

    private List<KeyValuePair<string, string>> GetDetectionMethods(string valueName)
    {
        return !string.IsNullOrEmpty(valueName) ? DetectionMethodsValueCollection.ToList() : DetectionMethodsKeyCollection.ToList();
    }

    /// <summary>
    /// Runs before the new name is stored; both method lists share keys, so putting back the saved
    /// key keeps the same method while only the labels change, e.g. "Key exists" becomes "Value
    /// exists".
    /// </summary>
    partial void OnValueNameChanging(string value)
    {
        string selectedDetectionMethod = SelectedDetectionMethod;
        DetectionMethods = GetDetectionMethods(value);
        SelectedDetectionMethod = selectedDetectionMethod;
    }

    /// <summary>
    /// Runs before the new method is stored, so the operator list matches the incoming method and
    /// the selection falls back to "Equals".
    /// </summary>
    partial void OnSelectedDetectionMethodChanging(string value)
    {
        Operators = GetOperators(value);
        SelectedOperator = Operators[0].Key;
    }
}
