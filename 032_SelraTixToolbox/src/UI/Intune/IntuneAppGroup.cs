/*
 * A view model for one Graph group in an app assignment list, with include and exclude flags,
 * whether each may be set, and an unknown marker. The generated change hooks keep include and
 * exclude from both being true. Marking a group unknown disables any action not already set, and
 * ValidGroup reports any set flag on an unknown group as an error. Instances are built from a bare
 * group, from template settings, or as a copy.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.Graph.Beta.Models;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Intune;


internal partial class IntuneAppGroup : ObservableValidatorExt
{
    private readonly Group _group;

    /// <summary>
    /// Revalidated on each change; fails only when IsUnknown is true and this flag is true.
    /// </summary>
    [IntuneAppGroup.ValidGroup]
    [ObservableProperty]
    [NotifyDataErrorInfo]
    private bool _isIncluded;

    [IntuneAppGroup.ValidGroup]
    [ObservableProperty]
    [NotifyDataErrorInfo]
    private bool _isExcluded;

    [ObservableProperty]
    private bool _isIncludeAllowed;

    [ObservableProperty]
    private string? _includeNotAllowedReason;

    [ObservableProperty]
    private bool _isExcludeAllowed;

    [ObservableProperty]
    private bool _isUnknown;

    public IntuneAppGroup(Group group)
    {
        this._group = group;

        // Set defaults, get overridden by external values if provided
        this._isIncludeAllowed = true;
        this._isExcludeAllowed = true;
    }

    public IntuneAppGroup(Group group, IntuneAppGroupAssignmentsTemplateSettings settings)
    {
        this._group = group;
        // Backing fields are assigned directly, so the change hooks don't run: settings with both
        // Included and Excluded true keep both true.
        this._isIncluded = settings.Included;
        this._isExcluded = settings.Excluded;

        // Set defaults, get overridden by external values if provided
        this._isIncludeAllowed = true;
        this._isExcludeAllowed = true;
    }

    /// <summary>
    /// Copies every field, again without running hooks or validation.
    /// </summary>
    public IntuneAppGroup(IntuneAppGroup self)
    {
        this._group = self._group;
        this._isIncluded = self._isIncluded;
        this._isExcluded = self._isExcluded;
        this._isIncludeAllowed = self._isIncludeAllowed;
        this._includeNotAllowedReason = self._includeNotAllowedReason;
        this._isExcludeAllowed = self._isExcludeAllowed;
        this._isUnknown = self._isUnknown;
    }

    /// <summary>
    /// Each access builds a new instance, so callers never share state through it.
    /// </summary>
    public static IntuneAppGroup AllDevicesGroup => new(new Group { Id = "AllDevices", DisplayName = "All Devices" })
    {
        IsExcludeAllowed = false
    };

    public static IntuneAppGroup AllUsersGroup => new(new Group { Id = "AllUsers", DisplayName = "All Users" })
    {
        IsExcludeAllowed = false
    };

    public Group Group => _group;
    public string Id => Group.Id;
    public string DisplayName => Group.DisplayName;

    /// <summary>
    /// Clearing IsExcluded here runs OnIsExcludedChanged(false), so an unknown group that was
    /// excluded also loses IsExcludeAllowed.
    /// </summary>
    partial void OnIsIncludedChanged(bool value)
    {
        // If included, but also marked for exclusion, clear the exclusion
        if (value && IsExcluded)
        {
            IsExcluded = false;
        }

        // If we DON'T include, but we're an unknown group, disabled allowed inclusion
        if (!value && IsUnknown)
        {
            // Once an unknown group is unchecked it cannot be checked again, which leaves only the
            // valid state.
            IsIncludeAllowed = false;
        }
    }

    partial void OnIsExcludedChanged(bool value)
    {
        // If excluded, but also marked for inclusion, clear the inclusion
        if (value && IsIncluded)
        {
            IsIncluded = false;
        }

        // If we DON'T exclude, but we're an unknown group, disabled allowed exclusion
        if (!value && IsUnknown)
        {
            IsExcludeAllowed = false;
        }
    }

    /// <summary>
    /// Only disables; setting IsUnknown back to false does not restore either allowed flag.
    /// </summary>
    partial void OnIsUnknownChanged(bool value)
    {
        // If unknown, include / exclude is not allowed.
        if (value)
        {
            if (!IsExcluded)
            {
                IsExcludeAllowed = false;
            }

            if (!IsIncluded)
            {
                IsIncludeAllowed = false;
            }
        }
    }

    private class ValidGroup : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // The cast holds because the attribute sits only on this class's own fields.
            IntuneAppGroup group = (IntuneAppGroup)validationContext.ObjectInstance;
            if (group.IsUnknown && value is bool flag && flag)
            {
                return new ValidationResult($"Group \"{group.DisplayName}\" does not exist in the current tenant.");
            }

            return ValidationResult.Success!;
        }
    }
}
