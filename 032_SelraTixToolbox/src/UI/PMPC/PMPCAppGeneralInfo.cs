using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Commons;
using SelraTix.Toolbox.UI.Validations;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.PMPC
{
    /// <summary>
    /// The general information of a Patch My PC catalog entry. Language holds a language tag
    /// ("en", "zh-CN"); LanguageValues pairs each tag the system knows with its English name.
    /// </summary>
    internal partial class PMPCAppGeneralInfo : ObservableValidatorExt
    {
        private const string DefaultLanguageKey = "en";

        private static readonly ImmutableList<KeyValuePair<string, string>> LanguageValuesConfig =
            CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(culture => culture.Name.IsNotEmpty())
                .OrderBy(culture => culture.EnglishName, StringComparer.CurrentCulture)
                .Select(culture => new KeyValuePair<string, string>(culture.Name, culture.EnglishName))
                .ToImmutableList();

        private readonly IDialogManager _dialogManager;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Name is required.")]
        private string _name;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Vendor is required.")]
        private string _vendor;

        [ObservableProperty]
        private string _packager;

        [ObservableProperty]
        private string _owner;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SelectedLanguageLabel))]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Language is required.")]
        private string _language;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [ValidUrl(ErrorMessage = "Information URL must be an http or https address.")]
        private string _informationUrl;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [ValidUrl(ErrorMessage = "Privacy URL must be an http or https address.")]
        private string _privacyUrl;

        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Description is required.")]
        private string _description;

        /// <summary>
        /// The upload sends the logo as a file, so an entry needs one.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [Required(ErrorMessage = "Logo is required.")]
        private LogoSource _logo;

        [ObservableProperty]
        private bool _isEditable;

        public PMPCAppGeneralInfo(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            _language = DefaultLanguageKey;
            _isEditable = true;
        }

        /// <summary>
        /// The copy edited by the dialog; fields are copied directly, so no validation runs here.
        /// </summary>
        public PMPCAppGeneralInfo(PMPCAppGeneralInfo self)
        {
            _dialogManager = self._dialogManager;
            _name = self._name;
            _vendor = self._vendor;
            _packager = self._packager;
            _owner = self._owner;
            _language = self._language;
            _informationUrl = self._informationUrl;
            _privacyUrl = self._privacyUrl;
            _description = self._description;
            _logo = self._logo;
            _isEditable = self._isEditable;
        }

        public ImmutableList<KeyValuePair<string, string>> LanguageValues => LanguageValuesConfig;

        public string SelectedLanguageLabel =>
            LanguageValuesConfig.FirstOrDefault(entry => string.Equals(entry.Key, Language, StringComparison.OrdinalIgnoreCase)).Value ?? Language;

        /// <summary>
        /// The known tag matching the given tag or English language name (case ignored); "en" for
        /// null or an unknown value.
        /// </summary>
        public string GetLanguageKeyOrDefault(string? language)
        {
            if (language.IsEmpty())
            {
                return DefaultLanguageKey;
            }

            var match = LanguageValuesConfig.FirstOrDefault(entry =>
                string.Equals(entry.Key, language, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(entry.Value, language, StringComparison.OrdinalIgnoreCase));
            return match.Key ?? DefaultLanguageKey;
        }

        [RelayCommand]
        private async Task Edit()
        {
            // The dialog edits a copy, so a cancelled dialog leaves this entry unchanged.
            var editedModel = new PMPCAppGeneralInfo(this);
            editedModel.Validate();

            if (await _dialogManager.ShowDialogAsync(editedModel) == ContentDialogResult.Primary)
            {
                Name = editedModel.Name;
                Vendor = editedModel.Vendor;
                Packager = editedModel.Packager;
                Owner = editedModel.Owner;
                Language = editedModel.Language;
                InformationUrl = editedModel.InformationUrl;
                PrivacyUrl = editedModel.PrivacyUrl;
                Description = editedModel.Description;
            }
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        private void Save()
        {
            Validate();
        }

        private bool CanSave() => IsEditable;

        /// <summary>
        /// Takes the logo from an image file or from the icon of a program.
        /// </summary>
        [RelayCommand]
        private async Task ChangeLogo()
        {
            var file = await _dialogManager.PickFile(".png", ".jpg", ".jpeg", ".ico", ".exe");
            if (file is not null && file.Path.IsNotEmpty())
            {
                var logo = await Task.Run(() => FileLogoSource.Create(file.Path));
                if (logo is not null)
                {
                    Logo = logo;
                }
            }
        }
    }
}
