using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.MainActions;

/// <summary>
/// One main action section; its DataContext is the section's view model, which also takes dropped
/// installers.
/// </summary>
public sealed partial class MainActionView : UserControl
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(MainActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(MainActionView), new PropertyMetadata(null));

    public static readonly DependencyProperty HeaderIconProperty =
        DependencyProperty.Register(nameof(HeaderIcon), typeof(IconElement), typeof(MainActionView), new PropertyMetadata(null));

    public MainActionView()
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
}
