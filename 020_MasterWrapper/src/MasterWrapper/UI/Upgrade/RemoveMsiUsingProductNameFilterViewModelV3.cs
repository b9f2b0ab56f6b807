/*
 * View model for one filter row in an add/edit dialog that picks an MSI product property, a match
 * type and a value for the removal script. Its static lookup tables feed the combo boxes and the
 * help text shown for each match type. The generated change hooks keep things consistent: choosing
 * the 64-bit property forces the value to true and the match type to Exact, and each match-type
 * change swaps both descriptions. Editing works on a copy made through the copy constructor, so
 * the original stays untouched until the caller takes the copy.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static SelraTix.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameFilterViewModelV3 : ObservableValidatorExt
{
    /// <summary>
    /// Holds all enum values, in declaration order, as the choices in the property picker.
    /// </summary>
    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterProperty> PropertiesList = Enum.GetValues<RemoveMsiUsingProductNameFilterProperty>().ToArray().ToImmutableList();
    /// <summary>
    /// Keys are the enum member names stored in MatchType. Each description table below must
    /// contain these same keys, because its indexer throws on a missing key.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> MatchTypeList = new Dictionary<string, string>
    {
        [RemoveMsiUsingProductNameFilterMatchType.Contains.ToString()] = "Contains",
        [RemoveMsiUsingProductNameFilterMatchType.Exact.ToString()] = "Exact",
        [RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString()] = "RegEx",
        [RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString()] = "WildCard",
    }.ToImmutableDictionary();
    /// <summary>
    /// Keys are PowerShell boolean literals stored in Value; the entries are the labels shown to
    /// the user.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> Is64BitApplicationValuesList = new Dictionary<string, string>
    {
        { PsTrue, "True" },
        { "$false", "False" },
    }.ToImmutableDictionary();
    private static readonly ImmutableDictionary<string, string> MatchTypeDescriptionsList = new Dictionary<string, string>
    {
        [RemoveMsiUsingProductNameFilterMatchType.Exact.ToString()] = "Matches only if the value is identical.",
        [RemoveMsiUsingProductNameFilterMatchType.Contains.ToString()] = "Matches if the value appears anywhere within the property.",
        [RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString()] = "Matches if the value fits the regular expression pattern.",
        [RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString()] = "Matches the string and allows the use of wildcard characters.",
    }.ToImmutableDictionary();
    private static readonly ImmutableDictionary<string, string> ValueDescriptionsList = new Dictionary<string, string>
    {
        [RemoveMsiUsingProductNameFilterMatchType.Exact.ToString()] = ValueDescriptionPrepend + " Example: 'Java 8 Update 45'",
        [RemoveMsiUsingProductNameFilterMatchType.Contains.ToString()] = ValueDescriptionPrepend + " Example: 'Java 8'",
        [RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString()] = ValueDescriptionPrepend + " Example: 'Java 8 Update \\d\\d'",
        [RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString()] = ValueDescriptionPrepend + " Example: 'Java 8 Update*'",
    }.ToImmutableDictionary();
    private const string PsTrue = "$true";
    private const string ValueDescriptionPrepend = "Value that will be used to filter applications.";

    /// <summary>
    /// A change also raises Is64BitApplication and runs OnPropertyChanged, which rewrites Value and
    /// the match-type state.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Property is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Is64BitApplication))]
    private RemoveMsiUsingProductNameFilterProperty? _property;

    [ObservableProperty]
    [Required(ErrorMessage = "Match type is required.")]
    [NotifyDataErrorInfo]
    private string _matchType;

    [ObservableProperty]
    [Required(ErrorMessage = "Value is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(ValueDisplay))]
    private string _value;

    [ObservableProperty]
    private bool _isMatchTypeComboBoxEnabled = true;

    [ObservableProperty]
    private string _matchTypeDescription;

    [ObservableProperty]
    private string _valueDescription;

    [ObservableProperty]
    private string _dialogTitle;

    /// <summary>
    /// Assigns the backing fields directly, so the change hooks don't run. That is why the
    /// descriptions are filled in by hand for the default Contains.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV3()
    {
        DialogTitle = "Add filter";
        _property = null;
        _matchType = RemoveMsiUsingProductNameFilterMatchType.Contains.ToString();

        MatchTypeDescription = MatchTypeDescriptionsList[MatchType];
        ValueDescription = ValueDescriptionsList[MatchType];
    }

    /// <summary>
    /// Copies backing fields so OnPropertyChanged does not run; if it did, Value would be reset to
    /// $true or null and the copied value lost.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV3(RemoveMsiUsingProductNameFilterViewModelV3 self)
    {
        DialogTitle = "Edit filter";
        _property = self.Property;
        _matchType = self.MatchType;
        _value = self.Value;

        // Keeps the match type locked to Exact when editing an existing 64-bit filter, as
        // OnPropertyChanged would have done.
        if (nameof(self.Is64BitApplication).Equals(self.Property.SafeToString()))
        {
            IsMatchTypeComboBoxEnabled = false;
        }

        // Skips the lookup for an empty match type, since the description indexers have no such
        // key.
        if (MatchType.IsNotEmpty())
        {
            MatchTypeDescription = MatchTypeDescriptionsList[MatchType];
            ValueDescription = ValueDescriptionsList[MatchType];
        }
    }

    public static ImmutableList<RemoveMsiUsingProductNameFilterProperty> Properties => PropertiesList;

    public static ImmutableDictionary<string, string> MatchTypes => MatchTypeList;

    public static ImmutableDictionary<string, string> Is64BitApplicationValues => Is64BitApplicationValuesList;

    public bool Is64BitApplication => Property == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication;

    /// <summary>
    /// For the 64-bit property, turns "$true" into "True" and "$false" into "False". Any other
    /// stored text gives null. Other properties show Value unchanged.
    /// </summary>
    public string? ValueDisplay
    {
        get
        {
            if (Is64BitApplication && Value != null)
            {
                return Is64BitApplicationValues.TryGetValue(Value, out var value) ? value : null;
            }
            return Value;
        }
    }

    /// <summary>
    /// The clone gets the "Edit filter" title from the copy constructor.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV3 Clone()
    {
        return new RemoveMsiUsingProductNameFilterViewModelV3(this);
    }

    /// <summary>
    /// Runs validation only; this class stores nothing on save.
    /// </summary>
    [RelayCommand]
    private void Save()
    {
        this.Validate();
    }

    /// <summary>
    /// Runs after Property is set, so Is64BitApplication already reflects the new choice. Setting
    /// MatchType to Exact also fires OnMatchTypeChanged and updates the descriptions. ClearErrors
    /// removes the Required error that setting Value (to null in the else branch) can raise, so no
    /// error shows before the user types. Any switch between other properties also clears Value,
    /// and leaving the 64-bit property leaves MatchType at Exact.
    /// </summary>
    partial void OnPropertyChanged(RemoveMsiUsingProductNameFilterProperty? value)
    {
        if (Is64BitApplication)
        {
            Value = PsTrue;
            MatchType = RemoveMsiUsingProductNameFilterMatchType.Exact.ToString();
            IsMatchTypeComboBoxEnabled = false;
            ClearErrors(nameof(Value));
        }
        else if (!Is64BitApplication)
        {
            Value = null;
            IsMatchTypeComboBoxEnabled = true;
            ClearErrors(nameof(Value));
        }
    }

    /// <summary>
    /// Example: selecting "RegEx" shows the pattern description and the value hint ending in 'Java
    /// 8 Update \d\d'.
    /// </summary>
    partial void OnMatchTypeChanged(string value)
    {
        if (value.IsNotEmpty())
        {
            MatchTypeDescription = MatchTypeDescriptionsList[value];
            ValueDescription = ValueDescriptionsList[value];
        }
    }
}
