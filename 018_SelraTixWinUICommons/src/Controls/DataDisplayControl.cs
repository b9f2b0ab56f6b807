/*
 * A templated control that holds a label and a text value as dependency properties and keeps its
 * visual state in line with IsEnabled: Normal when enabled and Disabled otherwise.
 */
#region Usings
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Data;
using System.Numerics;
#endregion

namespace SelraTix.WinUI.Commons.Controls;

public class DataDisplayControl : Control
{
    /// <summary>
    /// Registered with RegisterAttached but used as ordinary instance properties through the
    /// wrappers, and both default to null.
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.RegisterAttached(nameof(Label), typeof(string), typeof(DataDisplayControl), new PropertyMetadata(default(string)));
    public string Label
    {
        get { return (string)GetValue(LabelProperty); }
        set { SetValue(LabelProperty, value); }
    }

    public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(nameof(Text), typeof(string), typeof(DataDisplayControl), new PropertyMetadata(default(string)));
    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public DataDisplayControl()
    {
        Loaded += DataDisplayControl_Loaded;
        IsEnabledChanged += DataDisplayControl_IsEnabledChanged;

    }

    /// <summary>
    /// Setting the state on Loaded covers a control that starts out disabled, because
    /// IsEnabledChanged fires only on later changes; with transitions off, the state switches
    /// without animation.
    /// </summary>
    private void DataDisplayControl_Loaded(object sender, RoutedEventArgs e)
    {
        var state = IsEnabled ? "Normal" : "Disabled";
        VisualStateManager.GoToState(this, state, false);
    }

    private void DataDisplayControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var state = IsEnabled ? "Normal" : "Disabled";
        VisualStateManager.GoToState(this, state, false);
    }
}
