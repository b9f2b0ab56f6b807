using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using System.ComponentModel;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppGroupAssignments : ObservableValidatorExt
{
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Valid]
    private IntuneAppGroupSelection _required;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Valid]
    private IntuneAppGroupSelection _availableForEnrolledServices;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Valid]
    private IntuneAppGroupSelection _uninstall;

    public IntuneAppGroupAssignments(IDialogManager dialogManager)
    {
        Required = new(dialogManager, "Required");
        AvailableForEnrolledServices = new(dialogManager, "Available for enrolled devices");
        Uninstall = new(dialogManager, "Uninstall");

        // Handle events that will change the allowed flags
        Required.PropertyChanged += IntuneAppGroupSelection_PropertyChanged;
        AvailableForEnrolledServices.PropertyChanged += IntuneAppGroupSelection_PropertyChanged;
        Uninstall.PropertyChanged += IntuneAppGroupSelection_PropertyChanged;
    }

    private void IntuneAppGroupSelection_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The pass only runs when a selection's Groups property is replaced, not when a group's
        // own flags change.
        if (e.PropertyName == nameof(IntuneAppGroupSelection.Groups) &&
            sender is IntuneAppGroupSelection modifedSelection)
        {
            // All three modes are rebuilt from scratch on each pass. This pass only recomputes
            // whether including a group is allowed.
            var selections = new List<IntuneAppGroupSelection> { Required, AvailableForEnrolledServices, Uninstall };

            // Build a lookup for each selection type, to the Id of included groups
            var selectionIncludedGroupIds = new Dictionary<string, HashSet<string>>();
            foreach (var selection in selections)
            {
                var includedGroupIds = new HashSet<string>();
                // Lookups are keyed by selection Name, so each mode name must be distinct. With a
                // duplicate name, the later mode would overwrite the earlier entry.
                selectionIncludedGroupIds[selection.Name!] = includedGroupIds;
                foreach (var group in selection.Groups)
                {
                    if (group.IsIncluded)
                    {
                        includedGroupIds.Add(group.Group.Id);
                    }
                }
            }

            // Reset to "allowed" any exclusive items so that the build stands a chance to include relevant things.
            foreach (var selection in selections)
            {
                foreach (var group in selection.Groups)
                {
                    if (group.IsUnknown)
                    {
                        // Because we need to know "is included" for all items first, we can't apply the
                        // "unknown" rule of disabling include until after we've evaluated all groups.
                        continue;
                    }

                    // The owner is looked up in the other modes only, so a group never locks
                    // itself. If two other modes both include it, the last one in lookup order is
                    // named.
                    var owner = string.Empty;
                    foreach (var kv in selectionIncludedGroupIds)
                    {
                        if (kv.Value.Contains(group.Group.Id) &&
                            !string.Equals(selection.Name, kv.Key))
                        {
                            // Cache which group owns this ID
                            owner = kv.Key;
                        }
                    }

                    // Example: a group included in "Required" gets its include option locked in
                    // "Uninstall" and "Available for enrolled devices". The "Required" entry
                    // itself stays allowed.
                    if (owner.IsNotEmpty())
                    {
                        group.IsIncludeAllowed = false;
                        group.IncludeNotAllowedReason = $"This group is already included in the \"{owner}\" group mode.";
                    }
                    else
                    {
                        // A group that is no longer claimed by another mode becomes includable
                        // again here. This is why unknown groups were skipped earlier: otherwise
                        // their lock would be undone.
                        group.IsIncludeAllowed = true;
                        group.IncludeNotAllowedReason = null;
                    }
                }
            }
        }
    }
}
