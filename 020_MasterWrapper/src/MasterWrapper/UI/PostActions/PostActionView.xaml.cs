using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.PostActions;

/// <summary>
/// The post-actions of one section; its DataContext is the section's view model.
/// </summary>
public sealed partial class PostActionView : UserControl
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(PostActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(PostActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty HeaderIconProperty =
        DependencyProperty.Register(nameof(HeaderIcon), typeof(IconElement), typeof(PostActionView), new PropertyMetadata(null));

    /// <summary>
    /// The verb of the progress option, e.g. "Show restart prompt".
    /// </summary>
    public static readonly DependencyProperty ActionVerbProperty =
        DependencyProperty.Register(nameof(ActionVerb), typeof(string), typeof(PostActionView), new PropertyMetadata(null));

    public PostActionView()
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
