using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.PreActions;

/// <summary>
/// The pre-actions of one section; its DataContext is the section's view model.
/// </summary>
public sealed partial class PreActionView : UserControl
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(PreActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(PreActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty HeaderIconProperty =
        DependencyProperty.Register(nameof(HeaderIcon), typeof(IconElement), typeof(PreActionView), new PropertyMetadata(null));

    /// <summary>
    /// The verb of the progress option, e.g. "Show installation progress".
    /// </summary>
    public static readonly DependencyProperty ActionVerbProperty =
        DependencyProperty.Register(nameof(ActionVerb), typeof(string), typeof(PreActionView), new PropertyMetadata(null));

    public PreActionView()
    {
        InitializeComponent();
    }

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public IconElement HeaderIcon
    {
        get => (IconElement)GetValue(HeaderIconProperty);
        set => SetValue(HeaderIconProperty, value);
    }

    public string ActionVerb
    {
        get => (string)GetValue(ActionVerbProperty);
        set => SetValue(ActionVerbProperty, value);
    }
}
