/*
 * Shows or closes a window of type T by asking the WindowProvider for it on every call, so both
 * methods act on whatever instance the provider returns at that moment.
 */
using Microsoft.UI.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace SelraTix.WinUI.Commons;

public class WindowManager<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T> : IWindowManager
    where T : Window
{
    private readonly WindowProvider<T> _windowProvider;

    public WindowManager(WindowProvider<T> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    public void Show()
    {
        var window = _windowProvider.Provide();
        window.Activate();
    }

    public void Close()
    {
        var window = _windowProvider.Provide();
        window.Close();
    }
}
