using Microsoft.UI.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace SelraTix.WinUI.Commons;

/// <summary>
/// Hands out the one window of type T, created on first use. Once that window is closed the next
/// call creates a new one, since a closed window cannot be shown again.
/// </summary>
public class WindowProvider<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T>
    where T : Window
{
    private T? _window;

    /// <summary>
    /// Whether the window has been created and not closed, without creating it.
    /// </summary>
    public bool IsProvided => _window is not null;

    public T Provide()
    {
        if (_window is null)
        {
            var window = Activator.CreateInstance<T>();
            window.Closed += (_, _) =>
            {
                if (ReferenceEquals(_window, window)) _window = null;
            };
            _window = window;
        }

        return _window;
    }
}
