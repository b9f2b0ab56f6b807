/*
 * Base view model for one upgrade action: it wraps an IUpgradeAction, tracks unsaved edits and
 * validation errors, and writes values back to the action on Commit. Edit never changes this
 * instance in place; it shows a clone in a dialog and copies the clone's public read/write
 * properties back only when the primary button is chosen. Subclasses supply the display text, the
 * clone and the field mapping in DoCommit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.WinUI.Extensions;
using SelraTix.AppDeployToolkit;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.Helpers;
using Microsoft.UI.Xaml.Controls;
using System.ComponentModel;
using System.Reflection;



namespace MasterWrapper.UI.Upgrade;

[ObservableRecipient]
abstract partial class BaseUpgradeActionViewModel : ObservableValidatorExt
{
    private readonly UpgradeViewModel _upgradeActions;
    private readonly IDialogManager _dialogManager;
    private readonly IUpgradeAction _psadtUpgradeAction;

    [ObservableProperty]
    bool _showErrors;

    [ObservableProperty]
    bool _hasUnsavedChanged;

    public BaseUpgradeActionViewModel(
        UpgradeViewModel upgradeActions,
        IDialogManager dialogManager,
        IUpgradeAction psadtUpgradeAction)
    {
        _upgradeActions = upgradeActions;
        _dialogManager = dialogManager;
        _psadtUpgradeAction = psadtUpgradeAction;

        PropertyChanged += this.BaseUpgradeActionViewModel_PropertyChanged;
        ErrorsChanged += this.BaseUpgradeActionViewModel_ErrorsChanged;

        // Default to the standard global messenger.
        Messenger = WeakReferenceMessenger.Default;
    }

    /// <summary>
    /// Copy constructor behind Clone: it shares the source's action, owner and dialog manager and
    /// copies each public read/write property before the handlers are attached, so filling the copy
    /// does not mark it as changed.
    /// </summary>
    protected BaseUpgradeActionViewModel(BaseUpgradeActionViewModel self)
    {
        _upgradeActions = self._upgradeActions;
        _dialogManager = self._dialogManager;
        _psadtUpgradeAction = self._psadtUpgradeAction;
        _hasUnsavedChanged = self._hasUnsavedChanged;

        foreach (var prop in this.GetProperties().Where(prop => prop.CanWrite))
        {
            prop.SetValue(this, prop.GetValue(self));
        }

        PropertyChanged += this.BaseUpgradeActionViewModel_PropertyChanged;
        ErrorsChanged += this.BaseUpgradeActionViewModel_ErrorsChanged;

        // Default to the standard global messenger.
        Messenger = WeakReferenceMessenger.Default;
    }

    public UpgradeViewModel UpgradeActions => _upgradeActions;

    public IUpgradeAction PSADTUpgradeAction => _psadtUpgradeAction;

    public void Commit()
    {
        // DoCommit must run first so that BuildFragment sees the new values; only then is the
        // unsaved flag cleared.
        this.DoCommit();
        this.PSADTUpgradeAction.BuildFragment();
        this.HasUnsavedChanged = false;
    }

    public abstract string Name { get; }
    public abstract string Description { get; }
    public abstract string Value { get; }
    public abstract BaseUpgradeActionViewModel Clone();

    protected abstract void DoCommit();
    protected virtual Task PostProcessEdit() => Task.CompletedTask;

    [RelayCommand]
    async Task Edit()
    {
        BaseUpgradeActionViewModel copy = this.Clone();
        // Errors are not copied with the properties, so the clone of an invalid item is validated
        // here and shows its errors in the dialog at once.
        if (this.HasErrors)
        {
            copy.Validate();
        }

        var result = await _dialogManager.ShowDialogAsync(copy);

        // Any other result discards the copy; each copied value that differs raises
        // PropertyChanged and so marks this item as changed.
        if (result == ContentDialogResult.Primary)
        {
            foreach (var prop in this.GetProperties().Where(prop => prop.CanWrite))
            {
                prop.SetValue(this, prop.GetValue(copy));
            }

            await this.PostProcessEdit();
        }
    }

    [RelayCommand]
    void Save() => this.Validate();

    private PropertyInfo[] GetProperties()
        => this.GetType()
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(prop => prop.CanRead && prop.CanWrite)
            .ToArray();

    private void BaseUpgradeActionViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Bookkeeping properties are skipped so that setting HasUnsavedChanged or the error state
        // does not count as an edit.
        if (e.PropertyName != nameof(this.HasUnsavedChanged)
            && e.PropertyName != nameof(this.ShowErrors)
            && e.PropertyName != nameof(this.HasErrors))
        {
            this.HasUnsavedChanged = true;
            // Lets the owning view re-check whether navigating away is allowed.
            this.UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
        }
    }

    private void BaseUpgradeActionViewModel_ErrorsChanged(object? sender, DataErrorsChangedEventArgs e)
    {
        this.ShowErrors = this.HasErrors;
        this.SaveCommand.NotifyCanExecuteChanged();
    }
}
