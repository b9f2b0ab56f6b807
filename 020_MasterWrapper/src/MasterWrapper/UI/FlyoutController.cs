/*
 * Holds a flyout's open state for binding. The two commands only set IsOpen to true or false, and
 * SetProperty raises change notification only when the value actually changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;

namespace MasterWrapper.UI;

public class FlyoutController : ObservableObject
{
    private bool _isOpen;

    public FlyoutController()
    {
        OpenFlyoutCommand = new RelayCommand(OpenFlyout);
        CloseFlyoutCommand = new RelayCommand(CloseFlyout);
    }

    private void OpenFlyout()
    {
        IsOpen = true;
    }

    private void CloseFlyout()
    {
        IsOpen = false;
    }

    public ICommand OpenFlyoutCommand { get; }
    public ICommand CloseFlyoutCommand { get; }

    public bool IsOpen
    {
        get { return _isOpen; }
        set { SetProperty(ref _isOpen, value); }
    }
}
