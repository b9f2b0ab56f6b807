/*
 * Code-behind for a XAML user control that reads its bound object back from DataContext instead of
 * keeping its own state.
 */
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class EditIntuneAppDetectionMethodDialog : UserControl
{
    public EditIntuneAppDetectionMethodDialog()
    {
        // Loads the XAML markup and creates its named elements, which cannot be used before this
        // call.
        InitializeComponent();
    }

    /// <summary>
    /// Reads DataContext on every access, so it follows later DataContext changes. It returns null
    /// when DataContext is unset or holds another type, so callers must check for null.
    /// </summary>
    internal IntuneAppDetectionMethod? ViewModel => DataContext as IntuneAppDetectionMethod;
}
