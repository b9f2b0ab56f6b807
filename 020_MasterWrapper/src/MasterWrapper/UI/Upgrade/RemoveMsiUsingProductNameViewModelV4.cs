using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit.V4;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.DragAndDrop;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;
using FiltersEditingMode = SelraTix.AppDeployToolkit.V4.RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// A v4 "remove MSI by product name" action: the general information and the filters, either as a
/// list (simple mode) or as the filter script text (advanced mode).
/// </summary>
internal partial class RemoveMsiUsingProductNameViewModelV4 : BaseUpgradeActionViewModel<IRemoveMsiUsingProductNameScript>, IDropTarget
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty, Valid]
    private RemoveMsiUsingProductNameGeneralInfoViewModelV4 _generalInfo;

    [ObservableProperty]
    private FiltersEditingMode _filtersEditMode;

    [ObservableProperty]
    private string? _filtersText;

    [ObservableProperty]
    private ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV4> _filters;

    public RemoveMsiUsingProductNameViewModelV4(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IRemoveMsiUsingProductNameScript upgradeAction)
        : base(upgradeActions, dialogManager, upgradeAction)
    {
        _dialogManager = dialogManager;
        _generalInfo = new RemoveMsiUsingProductNameGeneralInfoViewModelV4(dialogManager)
        {
            ProductName = upgradeAction.ProductName,
            NameMatchType = upgradeAction.NameMatchType,
            ContinueOnError = upgradeAction.ContinueOnError,
            Parameters = upgradeAction.Parameters,
        };
        _filtersEditMode = upgradeAction.FiltersEditMode;
        _filtersText = upgradeAction.FiltersText;
        _filters = new(upgradeAction.Filters.Select(filter => new RemoveMsiUsingProductNameFilterViewModelV4
        {
            Property = filter.Property,
            MatchType = filter.MatchType?.ToString(),
            Value = filter.Value,
        }));

        GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        SubscribeToChildErrorsChangedEvents();
    }

    private RemoveMsiUsingProductNameViewModelV4(RemoveMsiUsingProductNameViewModelV4 self) : base(self)
    {
        _dialogManager = self._dialogManager;
        _generalInfo = self._generalInfo.Clone();
        _filters = new(self._filters.Select(filter => filter.Clone()));

        GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
        SubscribeToChildErrorsChangedEvents();
    }

    public override string Name => GeneralInfo.ProductName ?? "";

    public override string Description => "Remove MSI using product name";

    public override string Value => string.Empty;

    public override BaseUpgradeActionViewModel Clone()
    {
        return new RemoveMsiUsingProductNameViewModelV4(this);
    }

    public void Drop(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> files && IsFileAllowedForDrop(files))
        {
            PrefillUpgradeInfo(files.First());
        }
    }

    public void DragOver(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> files && IsFileAllowedForDrop(files))
        {
            dragInfo.AcceptedOperation = DataPackageOperation.Copy;
        }
    }

    protected override void DoCommit()
    {
        PSADTUpgradeAction.ProductName = GeneralInfo.ProductName;
        PSADTUpgradeAction.NameMatchType = GeneralInfo.NameMatchType;
        PSADTUpgradeAction.ContinueOnError = GeneralInfo.ContinueOnError;
        PSADTUpgradeAction.Parameters = GeneralInfo.Parameters;
        PSADTUpgradeAction.FiltersEditMode = FiltersEditMode;
        PSADTUpgradeAction.FiltersText = FiltersText;
        PSADTUpgradeAction.Filters = Filters.Select(filter => new RemoveMsiUsingProductNameFilterScript
        {
            Property = filter.Property,
            MatchType = Enum.TryParse<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType>(filter.MatchType, out var matchType) ? matchType : null,
            Value = filter.Value,
        }).ToList();
    }

    [RelayCommand]
    private async Task LoadMsi()
    {
        var pickResult = await _dialogManager.PickFile(".msi");
        if (pickResult is not null)
        {
            PrefillUpgradeInfo(pickResult.Path);
        }
    }

    [RelayCommand]
    private async Task AddFilter()
    {
        var filter = new RemoveMsiUsingProductNameFilterViewModelV4();
        if (await _dialogManager.ShowDialogAsync(filter) == ContentDialogResult.Primary)
        {
            Filters.Add(filter);
            MarkUnsaved();
        }
    }

    [RelayCommand]
    private async Task EditFilter(RemoveMsiUsingProductNameFilterViewModelV4 filter)
    {
        var copy = filter.Clone();
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            Filters[Filters.IndexOf(filter)] = copy;
            MarkUnsaved();
        }
    }

    [RelayCommand]
    private void DeleteFilter(RemoveMsiUsingProductNameFilterViewModelV4 filter)
    {
        if (Filters.Remove(filter))
        {
            MarkUnsaved();
        }
    }

    private void ChildViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(HasErrors))
        {
            MarkUnsaved();
        }
    }

    private void MarkUnsaved()
    {
        HasUnsavedChanged = true;
        UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
    }

    private void PrefillUpgradeInfo(string filePath)
    {
        MsiDatabaseManager.OpenDatabase(filePath, null);
        try
        {
            MsiDataTable propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            GeneralInfo.ProductName = propertyTable?.FindRows()
                .Where("Property", "ProductName")
                .GetSingleResult()?["Value"].ValueAsString();
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    private static bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
    {
        return filePaths.Count() == 1 && string.Equals(Path.GetExtension(filePaths.First()), ".msi", StringComparison.OrdinalIgnoreCase);
    }
}
