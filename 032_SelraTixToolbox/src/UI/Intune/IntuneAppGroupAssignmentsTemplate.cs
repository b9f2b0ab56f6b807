/*
 * Builds the three Intune assignment lists (required, available for enrolled devices, uninstall)
 * from the fetched directory groups and the saved template settings, and saves each list back to
 * settings when it changes. Call Initialize with the fetched groups first. For each list it
 * unhooks the save handler, rebuilds the group list, validates it and hooks the handler back, so
 * the rebuild itself causes no save. After that, any new Groups value on a selection raises
 * PropertyChanged. The matching handler turns the included and excluded groups into settings
 * entries and saves them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Graph.Beta.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelraTix.Toolbox.UI.Intune
{
    [WinRT.GeneratedBindableCustomProperty]
    internal partial class IntuneAppGroupAssignmentsTemplate : ObservableObject
    {
        private readonly IntuneSettings _intuneSettings;
        private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;

        private readonly IntuneAppGroupAssignments _intuneAppGroupAssignments;

        public IntuneAppGroupAssignmentsTemplate(IDialogManager dialogManager, IntuneSettings intuneSettings, IIntunePackageTemplateSettings intunePackageTemplateSettings)
        {
            _intuneSettings = intuneSettings;
            _intunePackageTemplateSettings = intunePackageTemplateSettings;
            _intuneAppGroupAssignments = new IntuneAppGroupAssignments(dialogManager);
        }

        /// <summary>
        /// These pass-throughs let bindings reach each selection without going through
        /// GroupAssignments.
        /// </summary>
        public IntuneAppGroupAssignments GroupAssignments => _intuneAppGroupAssignments;
        public IntuneAppGroupSelection Required => _intuneAppGroupAssignments.Required;
        public IntuneAppGroupSelection AvailableForEnrolledServices => _intuneAppGroupAssignments.AvailableForEnrolledServices;
        public IntuneAppGroupSelection Uninstall => _intuneAppGroupAssignments.Uninstall;


        public void Initialize(List<Group> groups)
        {
            // A settings array that was never saved is null; the fallback to an empty array keeps
            // the matching code free of null checks.
            InitializeGroupSelection(groups, _intuneAppGroupAssignments.Required, _intunePackageTemplateSettings.RequiredGroups ?? [], Required_PropertyChanged);
            InitializeGroupSelection(groups, _intuneAppGroupAssignments.AvailableForEnrolledServices, _intunePackageTemplateSettings.AvailableForEnrolledServicesGroups ?? [], AvailableForEnrolledServices_PropertyChanged);
            InitializeGroupSelection(groups, _intuneAppGroupAssignments.Uninstall, _intunePackageTemplateSettings.UninstallGroups ?? [], Uninstall_PropertyChanged);
        }

        private static void InitializeGroupSelection(List<Group> sourceGroups, IntuneAppGroupSelection groupSelection, IntuneAppGroupAssignmentsTemplateSettings[] settings, PropertyChangedEventHandler propertyChangedEventHandler)
        {
            try
            {
                // Unhooking first means the Groups assignment below saves nothing. It also means a
                // repeated Initialize leaves only one subscription.
                groupSelection.PropertyChanged -= propertyChangedEventHandler;
                // Groups with an empty display name are dropped. Groups whose expiration is
                // already past (compared in UTC) are dropped too.
                List<Group> sourceGroupsFiltered = sourceGroups
                    .Where(group => group.DisplayName.IsNotEmpty())
                    .Where(group => group.ExpirationDateTime == null || group.ExpirationDateTime > DateTime.UtcNow).ToList();
                IEnumerable<IntuneAppGroup> appGroups = sourceGroupsFiltered.Select(group =>
                {
                    // Only the first matching settings entry is used, so a duplicate entry for the
                    // same group has no effect.
                    IntuneAppGroupAssignmentsTemplateSettings? settingsGroup = settings.FirstOrDefault(settingsGroup => IsSettingsGroupMatch(group, settingsGroup));
                    if (settingsGroup != null)
                    {
                        return new IntuneAppGroup(group, settingsGroup);
                    }
                    else
                    {
                        return new IntuneAppGroup(group);
                    }
                });

                // Saved entries that match no live group become placeholders named from the
                // settings. They are flagged IsUnknown so the saved choice stays visible.
                IEnumerable<IntuneAppGroup> unknownGroups = settings
                    .Where(settingsGroup => !(sourceGroupsFiltered.Any(group => IsSettingsGroupMatch(group, settingsGroup))))
                    .Select(settingsGroup => new IntuneAppGroup(new Group() { DisplayName = settingsGroup.Name }, settingsGroup) { IsUnknown = true });

                // Order is fixed: all devices, all users, then live groups, then placeholders.
                // appGroups is lazy and is only evaluated here.
                groupSelection.Groups = [IntuneAppGroup.AllDevicesGroup, IntuneAppGroup.AllUsersGroup, .. appGroups, .. unknownGroups];
                groupSelection.Validate();
            }
            finally
            {
                // This runs in finally, so the handler is hooked back even if filtering or
                // validation throws.
                groupSelection.PropertyChanged += propertyChangedEventHandler;
            }
        }

        /// <summary>
        /// An entry with an Id matches by Id. Without one it falls back to an ordinal,
        /// case-sensitive display-name match, so an entry {Id empty, Name "Pilot"} matches a group
        /// named "Pilot" but not one named "pilot".
        /// </summary>
        private static bool IsSettingsGroupMatch(Group group, IntuneAppGroupAssignmentsTemplateSettings settingsGroup)
        {
            if (settingsGroup.Id.IsEmpty())
            {
                return string.Equals(group.DisplayName, settingsGroup.Name);
            }
            else
            {
                return string.Equals(group.Id, settingsGroup.Id);
            }
        }

        /// <summary>
        /// Groups that are neither included nor excluded produce no entry. The name is stored
        /// beside the Id so that an entry without an Id can still be matched by name.
        /// </summary>
        private static IEnumerable<IntuneAppGroupAssignmentsTemplateSettings> ToSettings(IntuneAppGroupSelection groupSelection)
        {
            return groupSelection.Groups
                .Where(group => group.IsIncluded || group.IsExcluded)
                .Select(group => new IntuneAppGroupAssignmentsTemplateSettings
                {
                    Id = group.Group.Id,
                    Name = group.Group.DisplayName,
                    Included = group.IsIncluded,
                    Excluded = group.IsExcluded
                });
        }

        /// <summary>
        /// Only a new Groups value is saved. Edit replaces the whole list on confirm, and that
        /// assignment triggers this.
        /// </summary>
        private void Required_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IntuneAppGroupSelection.Groups))
            {
                if (sender is IntuneAppGroupSelection groupSelection)
                {
                    _intunePackageTemplateSettings.RequiredGroups = ToSettings(groupSelection).ToArray();
                    _intuneSettings.Save();
                }
            }
        }

        private void AvailableForEnrolledServices_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IntuneAppGroupSelection.Groups))
            {
                if (sender is IntuneAppGroupSelection groupSelection)
                {
                    _intunePackageTemplateSettings.AvailableForEnrolledServicesGroups = ToSettings(groupSelection).ToArray();
                    _intuneSettings.Save();
                }
            }
        }

        private void Uninstall_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IntuneAppGroupSelection.Groups))
            {
                if (sender is IntuneAppGroupSelection groupSelection)
                {
                    _intunePackageTemplateSettings.UninstallGroups = ToSettings(groupSelection).ToArray();
                    _intuneSettings.Save();
                }
            }
        }
    }
}
