// Stands in for CommunityToolkit.WinUI.Controls.SettingsControls (SettingsCard, SettingsExpander), which NuGet
// does not serve here. The properties the repo's code and XAML set; their plain default styles are Themes/Generic.xaml.
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;

namespace CommunityToolkit.WinUI.Controls;

/// <summary>Where a SettingsCard puts its content: Right beside the header, Left and Vertical below it.</summary>
public enum ContentAlignment
{
    Right,
    Left,
    Vertical,
}

/// <summary>A card with a header, description, icon and content; clickable when IsClickEnabled.</summary>
public partial class SettingsCard : ButtonBase
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(object), typeof(SettingsCard), null);
    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(object), typeof(SettingsCard), null);
    public static readonly DependencyProperty HeaderIconProperty =
        DependencyProperty.Register(nameof(HeaderIcon), typeof(IconElement), typeof(SettingsCard), null);
    public static readonly DependencyProperty IsClickEnabledProperty =
        DependencyProperty.Register(nameof(IsClickEnabled), typeof(bool), typeof(SettingsCard),
            new PropertyMetadata(false, (d, e) => ((SettingsCard)d).IsTabStop = (bool)e.NewValue));
    public static readonly DependencyProperty ContentAlignmentProperty =
        DependencyProperty.Register(nameof(ContentAlignment), typeof(ContentAlignment), typeof(SettingsCard),
            new PropertyMetadata(ContentAlignment.Right, (d, _) => ((SettingsCard)d).GoToContentAlignmentState()));

    public SettingsCard()
    {
        DefaultStyleKey = typeof(SettingsCard);
    }

    public object Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public object Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public IconElement HeaderIcon
    {
        get => (IconElement)GetValue(HeaderIconProperty);
        set => SetValue(HeaderIconProperty, value);
    }

    public bool IsClickEnabled
    {
        get => (bool)GetValue(IsClickEnabledProperty);
        set => SetValue(IsClickEnabledProperty, value);
    }

    public ContentAlignment ContentAlignment
    {
        get => (ContentAlignment)GetValue(ContentAlignmentProperty);
        set => SetValue(ContentAlignmentProperty, value);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        GoToContentAlignmentState();
    }

    private void GoToContentAlignmentState() =>
        VisualStateManager.GoToState(this, ContentAlignment == ContentAlignment.Right ? "ContentRight" : "ContentBelow", false);

    // Only a click-enabled card takes pointer and keys as a button does (Click, Command).
    protected override void OnPointerPressed(PointerRoutedEventArgs e) { if (IsClickEnabled) base.OnPointerPressed(e); }
    protected override void OnPointerReleased(PointerRoutedEventArgs e) { if (IsClickEnabled) base.OnPointerReleased(e); }
    protected override void OnKeyDown(KeyRoutedEventArgs e) { if (IsClickEnabled) base.OnKeyDown(e); }
    protected override void OnKeyUp(KeyRoutedEventArgs e) { if (IsClickEnabled) base.OnKeyUp(e); }
}

/// <summary>An expandable SettingsCard that lists Items (or ItemsSource through ItemTemplate) below it.</summary>
[ContentProperty(Name = nameof(Content))]
public partial class SettingsExpander : Control
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(object), typeof(SettingsExpander), null);
    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(object), typeof(SettingsExpander), null);
    public static readonly DependencyProperty HeaderIconProperty =
        DependencyProperty.Register(nameof(HeaderIcon), typeof(IconElement), typeof(SettingsExpander), null);
    public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register(nameof(Content), typeof(object), typeof(SettingsExpander), null);
    public static readonly DependencyProperty ItemsHeaderProperty =
        DependencyProperty.Register(nameof(ItemsHeader), typeof(UIElement), typeof(SettingsExpander), null);
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(SettingsExpander), new PropertyMetadata(false));
    public static readonly DependencyProperty ItemsProperty =
        DependencyProperty.Register(nameof(Items), typeof(IList<object>), typeof(SettingsExpander), null);
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(SettingsExpander),
            new PropertyMetadata(null, (d, _) => ((SettingsExpander)d).ShowItems()));
    public static readonly DependencyProperty ItemTemplateProperty =
        DependencyProperty.Register(nameof(ItemTemplate), typeof(object), typeof(SettingsExpander), null);

    private ItemsRepeater? _itemsRepeater;

    public SettingsExpander()
    {
        DefaultStyleKey = typeof(SettingsExpander);
        Items = new List<object>();
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _itemsRepeater = GetTemplateChild("PART_ItemsRepeater") as ItemsRepeater;
        ShowItems();
    }

    // The repeater lists ItemsSource (through ItemTemplate) when it is set, else Items.
    private void ShowItems()
    {
        if (_itemsRepeater != null) _itemsRepeater.ItemsSource = ItemsSource ?? Items;
    }

    public object Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public object Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public IconElement HeaderIcon
    {
        get => (IconElement)GetValue(HeaderIconProperty);
        set => SetValue(HeaderIconProperty, value);
    }

    public object Content
    {
        get => GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public UIElement ItemsHeader
    {
        get => (UIElement)GetValue(ItemsHeaderProperty);
        set => SetValue(ItemsHeaderProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public IList<object> Items
    {
        get => (IList<object>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public object ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public object ItemTemplate
    {
        get => GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }
}
