  using System.ComponentModel.DataAnnotations;
  using CommunityToolkit.Mvvm.ComponentModel;
  using CommunityToolkit.Mvvm.Input;
  using SelraTix.WinUI.Commons.Dialogs;
  using SelraTix.WinUI.Commons.Validation;
  using Microsoft.UI.Xaml.Controls;
  
  namespace SelraTix.Toolbox.UI.PMPC;
  
  // ReSharper disable once SuggestVarOrType_Elsewhere
  // ReSharper disable once InconsistentNaming
  internal partial class PMPCAppDetection : ObservableValidatorExt
  {
      /// <summary>
      /// Dialogs for the editable copy are shown through this manager, and the copy constructor
      /// passes it on so the copy can open dialogs too.
      /// </summary>
      private readonly IDialogManager _dialogManager;
  
      public PMPCAppDetection(IDialogManager dialogManager)
      {
          _dialogManager = dialogManager;
      }
      
      /// <summary>
      /// This builds a detached copy for editing. Only the dialog manager and the two validated
      /// fields are copied, so edits stay off the original until they are accepted.
      /// </summary>
      public PMPCAppDetection(PMPCAppDetection self)
      {
          _dialogManager = self._dialogManager;
          _appsAndFeaturesName = self._appsAndFeaturesName;
          _version = self._version;
      }
  
      [Required(ErrorMessage = "Apps & features name is required.")]
      [StringLength(250, MinimumLength = 2, ErrorMessage = "Apps and features name must be 2 to 250 characters.")]
      [NotifyDataErrorInfo]
      [ObservableProperty]
      private string _appsAndFeaturesName;
      
      /// <summary>
      /// The pattern needs a digit, a character and then a digit, so "1.2" and "1.2.3-beta" pass
      /// but "1" does not.
      /// </summary>
      [Required(ErrorMessage = "Version is required.")]
      [RegularExpression(@"^\d+\.\d.*$", ErrorMessage = "Please enter a number or a series of numbers separated by periods (e.g., X.X or X.X.X)")]
      [NotifyDataErrorInfo]
      [ObservableProperty]
      private string _version;
      
      [RelayCommand]
      private async Task Edit()
      {
          // The dialog edits a copy, so cancelling leaves this object unchanged.
          var editedModel = new PMPCAppDetection(this);
          // Running validation before the dialog opens makes errors in the prefilled values
          // visible right away.
          editedModel.Validate();
          
          var dialogResult = await _dialogManager.ShowDialogAsync(editedModel);
          // Values are written back only when the primary button is chosen. Any other result
          // discards the copy.
          if (dialogResult == ContentDialogResult.Primary)
          {
              AppsAndFeaturesName = editedModel.AppsAndFeaturesName;
              Version = editedModel.Version;
          }
      }
  }
