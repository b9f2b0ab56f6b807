/*
 * Holds the open state of a flyout for an owner view model and exposes open and close commands
 * that set it. Every assignment of false runs the optional before-close callback before the
 * property changes.
 */
using System;
using System.Windows.Input;
using SelraTix.Presentation;

namespace SelraTix.UI.Common;

public class FlyoutController<T> : NotifyPropertyChangedSupport
{
    private readonly Action? _beforeCloseCallback;

    #region Constructor

    public FlyoutController(T viewModel, Action? beforeCloseCallback = null)
    {
        OwnerViewModel = viewModel;
        OpenFlyoutCommand = new CommandDelegate(OpenFlyout);
        CloseFlyoutCommand = new CommandDelegate(CloseFlyout);
        _beforeCloseCallback = beforeCloseCallback;
    }

    #endregion

    #region Properties

    public ICommand OpenFlyoutCommand { get; }

    public ICommand CloseFlyoutCommand { get; }

    private bool _isFlyoutOpened;

    public bool IsFlyoutOpened
    {
        get => _isFlyoutOpened;
        set
        {
            // The callback also runs when the flyout is already closed, because nothing compares
            // the new value with the old one before calling it.
            if (!value)
            {
                _beforeCloseCallback?.Invoke();
            }

            SetProperty(ref _isFlyoutOpened, value);
        }
    }

    public T OwnerViewModel { get; }

    #endregion

    private void OpenFlyout()
    {
        IsFlyoutOpened = true;
    }

    private void CloseFlyout()
    {
        IsFlyoutOpened = false;
    }


}
