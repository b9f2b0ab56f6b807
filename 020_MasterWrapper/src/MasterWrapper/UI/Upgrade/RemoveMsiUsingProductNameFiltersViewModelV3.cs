using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// A list of v3 application filters (included or excluded applications), each edited in
/// RemoveMsiUsingProductNameFilterDialog.
/// </summary>
internal partial class RemoveMsiUsingProductNameFiltersViewModelV3 : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    private bool _hasUnsavedChanges;

    public RemoveMsiUsingProductNameFiltersViewModelV3(IDialogManager dialogManager, string header, string description, ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3> applications)
    {
        _dialogManager = dialogManager;
        Header = header;
        Description = description;
        Applications = applications;
    }

    public string Header { get; }

    public string Description { get; }

    public ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3> Applications { get; }

    public RemoveMsiUsingProductNameFiltersViewModelV3 Clone()
    {
        return new RemoveMsiUsingProductNameFiltersViewModelV3(_dialogManager, Header, Description, new(Applications.Select(application => application.Clone())))
        {
            HasUnsavedChanges = HasUnsavedChanges,
        };
    }

    [RelayCommand]
    private async Task Add()
    {
        var filter = new RemoveMsiUsingProductNameFilterViewModelV3();
        if (await _dialogManager.ShowDialogAsync(filter) == ContentDialogResult.Primary)
        {
            Applications.Add(filter);
            HasUnsavedChanges = true;
        }
    }

    [RelayCommand]
    private async Task Edit(RemoveMsiUsingProductNameFilterViewModelV3 filter)
    {
        var copy = filter.Clone();
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            Applications[Applications.IndexOf(filter)] = copy;
            HasUnsavedChanges = true;
        }
    }

    [RelayCommand]
    private void Delete(RemoveMsiUsingProductNameFilterViewModelV3 filter)
    {
        if (Applications.Remove(filter))
        {
            HasUnsavedChanges = true;
        }
    }
}
