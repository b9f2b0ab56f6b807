using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Collections.Generic;

namespace SelraTix.WinUI.Commons.Helpers;

/// <summary>
/// Shares a column width between Grids, as WPF's Grid.IsSharedSizeScope does. An element marked
/// IsSharedSizeScope holds the Groups; an element with a SharedSizeGroup name, sitting directly in
/// a Grid, widens its column and all columns of the same group in the nearest scope above it to the
/// widest such element seen (see ColumnSharedSizeGroup).
/// </summary>
public class ColumnSharedSizeHelper
{
    public static readonly DependencyProperty IsSharedSizeScopeProperty = DependencyProperty.RegisterAttached(
        "IsSharedSizeScope", typeof(bool), typeof(ColumnSharedSizeHelper), new PropertyMetadata(false, OnIsSharedSizeScopeChanged));

    public static readonly DependencyProperty GroupsProperty = DependencyProperty.RegisterAttached(
        "Groups", typeof(Dictionary<string, ColumnSharedSizeGroup>), typeof(ColumnSharedSizeHelper), null);

    public static readonly DependencyProperty SharedSizeGroupProperty = DependencyProperty.RegisterAttached(
        "SharedSizeGroup", typeof(string), typeof(ColumnSharedSizeHelper), new PropertyMetadata(null, OnSharedSizeGroupChanged));

    public static bool GetIsSharedSizeScope(DependencyObject element) => (bool)element.GetValue(IsSharedSizeScopeProperty);

    public static void SetIsSharedSizeScope(DependencyObject element, bool value) => element.SetValue(IsSharedSizeScopeProperty, value);

    public static Dictionary<string, ColumnSharedSizeGroup> GetGroups(DependencyObject element) =>
        (Dictionary<string, ColumnSharedSizeGroup>)element.GetValue(GroupsProperty);

    public static void SetGroups(DependencyObject element, Dictionary<string, ColumnSharedSizeGroup> value) => element.SetValue(GroupsProperty, value);

    public static string GetSharedSizeGroup(DependencyObject element) => (string)element.GetValue(SharedSizeGroupProperty);

    public static void SetSharedSizeGroup(DependencyObject element, string value) => element.SetValue(SharedSizeGroupProperty, value);

    private static void OnIsSharedSizeScopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue && GetGroups(d) is null)
        {
            SetGroups(d, new Dictionary<string, ColumnSharedSizeGroup>());
        }
    }

    private static void OnSharedSizeGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element) return;

        element.SizeChanged -= Element_SizeChanged;
        if (e.NewValue is string name && name.Length > 0)
        {
            element.SizeChanged += Element_SizeChanged;
        }
    }

    private static void Element_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        var name = GetSharedSizeGroup(element);

        // Without a scope above it the element sizes nothing.
        var scope = VisualTreeHelper.GetParent(element);
        while (scope is not null && !GetIsSharedSizeScope(scope))
        {
            scope = VisualTreeHelper.GetParent(scope);
        }

        if (scope is null) return;

        var groups = GetGroups(scope);
        if (!groups.TryGetValue(name, out var group))
        {
            group = new ColumnSharedSizeGroup();
            groups[name] = group;
        }

        group.Update(element);
    }
}
