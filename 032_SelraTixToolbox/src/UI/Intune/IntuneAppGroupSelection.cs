/*
 * Holds one named assignment list and edits it through a dialog on a deep copy. The live list is
 * replaced only when the dialog closes with the primary button.
 */
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Validation;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace SelraTix.Toolbox.UI.Intune
{
    [WinRT.GeneratedBindableCustomProperty]
    internal partial class IntuneAppGroupSelection : ObservableValidatorExt
    {
        private readonly IDialogManager _dialogManager;

        [ObservableProperty]
        private string _name;

        /// <summary>
        /// Groups takes part in validation, and errors reported for it surface through the
        /// data-error notifications.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Valid(ReportErrors = true)]
        private List<IntuneAppGroup> _groups;


        public IntuneAppGroupSelection(IDialogManager dialogManager, string name)
        {
            _dialogManager = dialogManager;
            _name = name;
            _groups = new List<IntuneAppGroup>();
        }

        /// <summary>
        /// Each group is copied, so changes made in the dialog leave the live list untouched if it
        /// is cancelled.
        /// </summary>
        private IntuneAppGroupSelection(IntuneAppGroupSelection self)
        {
            _dialogManager = self._dialogManager;
            _name = self._name;
            _groups = self._groups.Select(group => new IntuneAppGroup(group)).ToList();
        }

        /// <summary>
        /// This list is rebuilt on every read. It gets no automatic change notice, which is why
        /// Edit raises one for it.
        /// </summary>
        public List<IntuneAppGroup> IncludedGroups => Groups.Where(group => group.IsIncluded).ToList();

        public List<IntuneAppGroup> ExcludedGroups => Groups.Where(group => group.IsExcluded).ToList();

        [RelayCommand]
        private async Task Edit()
        {
            IntuneAppGroupSelection editedModel = new IntuneAppGroupSelection(this);
            // Validating before the dialog opens shows existing errors right away.
            editedModel.Validate();
            ContentDialogResult result = await _dialogManager.ShowDialogAsync(editedModel);
            if (result == ContentDialogResult.Primary)
            {
                // On confirm, unknown placeholders are dropped unless they still have errors. The
                // assignment raises PropertyChanged for Groups, which the template's handlers use
                // to save.
                Groups = editedModel.Groups.Where(group => !group.IsUnknown || group.HasErrors).ToList();
                OnPropertyChanged(nameof(IncludedGroups));
                OnPropertyChanged(nameof(ExcludedGroups));
            }
        }
    }
}
