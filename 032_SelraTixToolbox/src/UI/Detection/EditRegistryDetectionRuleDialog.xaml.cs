/*
 * Shows a registry detection rule for editing by taking it from DataContext and refreshing the
 * x:Bind bindings once the control has loaded.
 */
using SelraTix.WinUI.Commons.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Collections.Immutable;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace SelraTix.Toolbox.UI.Detection;

public sealed partial class EditRegistryDetectionRuleDialog : UserControl
{
    public EditRegistryDetectionRuleDialog()
    {
        InitializeComponent();
        Loaded += EditRegistryDetectionRuleDialog_Loaded;
    }

    /// <summary>
    /// Null when DataContext is unset or holds another type, because as returns null instead of
    /// throwing.
    /// </summary>
    internal RegistryDetectionRule? ViewModel => DataContext as RegistryDetectionRule;

    private void EditRegistryDetectionRuleDialog_Loaded(object sender, RoutedEventArgs e)
    {
        // Re-evaluates the x:Bind bindings so that values read through ViewModel match the
        // DataContext present at load time.
        Bindings.Update();
    }
}
