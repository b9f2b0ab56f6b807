/*
 * Backs a form for one product filter made of a property, a match type and a value, with
 * required-field validation on all three. Changing the match type swaps in its description and
 * value hint from static tables keyed by the match type's enum name. Choosing the 64-bit property
 * forces the value to the PowerShell literal `$true`, forces the Equals match type and locks the
 * match type choice. Other properties unlock it. The copy constructor builds an independent copy
 * titled "Edit filter"; the default constructor starts with "Add filter".
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static SelraTix.AppDeployToolkit.V4.RemoveMsiUsingProductNameFilterScript;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameFilterViewModelV4 : ObservableValidatorExt
{
    /// <summary>
    /// PowerShell boolean literal, used both as the forced value for the 64-bit property and as a
    /// lookup key in Is64BitApplicationValuesList.
    /// </summary>
    private const string PsTrue = "$true";
    private const string ValueDescriptionPrepend = "Value that will be used to filter applications.";

    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterProperty> PropertiesList = Enum.GetValues<RemoveMsiUsingProductNameFilterProperty>().ToArray().ToImmutableList();

    /// <summary>
    /// Keys are enum member names because MatchType is held as a string, and the second element is
    /// the display text.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> MatchTypeList = new List<KeyValuePair<string, string>>
    {
        new(RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(), "Equals"),
        new(RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(), "Not Equals"),
        new(RemoveMsiUsingProductNameFilterMatchType.Like.ToString(), "Like"),
        new(RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(), "Not Like"),
        new(RemoveMsiUsingProductNameFilterMatchType.Match.ToString(), "Match"),
        new(RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(), "Not Match"),
    }.ToImmutableList();

    private static readonly ImmutableDictionary<string, string> Is64BitApplicationValuesList = new Dictionary<string, string>
    {
        { PsTrue, "True" },
        { "$false", "False" },
    }.ToImmutableDictionary();

    /// <summary>
    /// Keyed by the same enum-name strings as MatchTypeList; lookups use the indexer, so a match
    /// type string that is not a key throws KeyNotFoundException.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> MatchTypeDescriptionsList = new Dictionary<string, string>
    {
        {
            RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(),
            "Matches if the values are exactly equal."
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(),
            "Matches if the values are not equal."
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.Like.ToString(),
            "Matches the string and allows use of wildcard characters."
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(),
            "Matches the string and allows use of wildcard characters."
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.Match.ToString(),
            "Matches if the value fits the regular expression pattern."
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(),
            "Matches if the value does not fit the regular expression pattern."
        }
    }.ToImmutableDictionary();

    private static readonly ImmutableDictionary<string, string> ValueDescriptionsList = new Dictionary<string, string>
    {
        {
            RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'"
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'"
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.Like.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'"
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'"
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.Match.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'"
        },
        {
            RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'"
        },
    }.ToImmutableDictionary();

    /// <summary>
    /// Nullable so the Required rule can flag an unset choice; the generated setter calls the
    /// OnPropertyChanged(RemoveMsiUsingProductNameFilterProperty?) hook below.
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

    /// <summary>
    /// Changing Value also raises a change notification for ValueDisplay, because ValueDisplay is
    /// derived from Value.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Value is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(ValueDisplay))]
    private string? _value;

    [ObservableProperty]
    private bool _isMatchTypeComboBoxEnabled = true;

    [ObservableProperty]
    private string _matchTypeDescription;

    [ObservableProperty]
    private string _valueDescription;

    [ObservableProperty]
    private string _dialogTitle;

    /// <summary>
    /// Fields are assigned directly, so no change hooks run, which is why both descriptions are
    /// looked up here by hand. Value stays null, so it fails Required until the user enters one.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV4()
    {
        _dialogTitle = "Add filter";
        _property = RemoveMsiUsingProductNameFilterProperty.DisplayName;
        _matchType = RemoveMsiUsingProductNameFilterMatchType.Equals.ToString();
        _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
        _valueDescription = ValueDescriptionsList[_matchType];
    }

    /// <summary>
    /// Copies the backing fields rather than the properties, so the property hook does not fire and
    /// reset the copied Value.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV4(RemoveMsiUsingProductNameFilterViewModelV4 self)
    {
        _dialogTitle = "Edit filter";
        _property = self._property;
        _matchType = self._matchType!;
        _value = self._value;

        // Relies on the enum member's name being the same as the Is64BitApplication property name.
        if (nameof(Is64BitApplication).Equals(_property.SafeToString()))
        {
            IsMatchTypeComboBoxEnabled = false;
        }

        // If the copied match type is empty, both descriptions remain unset.
        if (_matchType.IsNotEmpty())
        {
            _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
            _valueDescription = ValueDescriptionsList[_matchType];
        }
    }

    public static ImmutableList<RemoveMsiUsingProductNameFilterProperty> Properties => PropertiesList;

    public static ImmutableList<KeyValuePair<string, string>> MatchTypes => MatchTypeList;

    public static ImmutableDictionary<string, string> Is64BitApplicationValues => Is64BitApplicationValuesList;

    public bool Is64BitApplication => Property == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication;

    /// <summary>
    /// For example, with the 64-bit property and Value "$true" this yields "True". A value that is
    /// not in the map yields null. For any other property, Value is returned unchanged.
    /// </summary>
    public string? ValueDisplay => Is64BitApplication && Value != null ? (Is64BitApplicationValues.TryGetValue(Value, out var value) ? value : null) : Value;

    public RemoveMsiUsingProductNameFilterViewModelV4 Clone()
    {
        return new RemoveMsiUsingProductNameFilterViewModelV4(this);
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }

    /// <summary>
    /// Runs after the field is set, so Is64BitApplication already reflects the new property. Even
    /// switching between two non-64-bit properties clears Value.
    /// </summary>
    partial void OnPropertyChanged(RemoveMsiUsingProductNameFilterProperty? value)
    {
        if (Is64BitApplication)
        {
            Value = PsTrue;
            // Setting MatchType through its property fires OnMatchTypeChanged, which refreshes
            // both descriptions.
            MatchType = RemoveMsiUsingProductNameFilterMatchType.Equals.ToString();
            IsMatchTypeComboBoxEnabled = false;
            // Assigning Value validates it, so a null value would show "Value is required." at
            // once; this removes that error until the user acts.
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
    /// Ignores empty values; any non-empty string that is not a table key throws on lookup.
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
