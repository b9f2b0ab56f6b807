/*
 * Keeps a SelectorBar's selected item and an integer SelectedIndex dependency property in step in
 * both directions. Changing the property after attachment selects the item at that index. On
 * Loaded, the stored index is applied and only then is SelectionChanged subscribed, so later user
 * selections write the item's position back into SelectedIndex.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SelraTix.WinUI.Commons;
using System.Linq;

namespace MasterWrapper.UI.Behaviors;

/// <summary>
/// Behavior that adds support to SelectorBarItem for a SelectedIndex dependency property
/// </summary>
/// <example>
///     <code lang="xml">
///         <![CDATA[
/// <SelectorBar x:Name="SelectorBar" x:DefaultBindMode="TwoWay">
///     <SelectorBar.Items>
///         <SelectorBarItem Text="Generic" Icon="{helpers:FontIcon Glyph=&#xe700;}" x:Uid="SelectorBarItem_Templates_Generic" />
///         <SelectorBarItem Text="PowerShell Application Deployment Toolkit" Icon="{helpers:FontIcon Glyph=&#xe756;}" x:Uid="SelectorBarItem_Templates_Psadt" />
///         <SelectorBarItem Text="Custom" Icon="{helpers:FontIcon Glyph=&#xe724;}" x:Uid="SelectorBarItem_Templates_Custom" />
///     </SelectorBar.Items>
///     <interactivity:Interaction.Behaviors>
///         <behaviors:SelectorBarSelectedIndexBehavior SelectedIndex="{x:Bind SelectedIndex}" />
///     </interactivity:Interaction.Behaviors>
/// </SelectorBar>
/// <Frame x:Name="AppFrame" />
///         ]]>
///     </code>
/// </example>
internal class SelectorBarSelectedIndexBehavior : Microsoft.Xaml.Interactivity.Behavior<SelectorBar>
{
    /// <summary>
    /// Default 0 selects the first item. Every change runs DependencyProperty_SelectedIndexChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.RegisterAttached("SelectedIndex", typeof(int), typeof(SelectorBarSelectedIndexBehavior), new PropertyMetadata(0, DependencyProperty_SelectedIndexChanged));

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += AssociatedObject_Loaded;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= AssociatedObject_Loaded;
        // SelectionChanged is removed here although OnAttached never adds it, because
        // AssociatedObject_Loaded does.
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
    }

    private static void DependencyProperty_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behaviour = ((SelectorBarSelectedIndexBehavior)d);
        // Before attachment there is no bar to update; the value is applied later in
        // AssociatedObject_Loaded.
        if (behaviour.AssociatedObject == null)
        {
            return;
        }

        var selectorBar = behaviour.AssociatedObject;
        // ElementAtOrDefault turns an out-of-range index into null and clears the selection
        // instead of throwing; for example, 5 on a three-item bar, or -1.
        selectorBar.SelectedItem = selectorBar.Items.ElementAtOrDefault((int)e.NewValue);
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        var selectedIndex = (int)GetValue(SelectedIndexProperty);
        AssociatedObject.SelectedItem = AssociatedObject.Items.ElementAtOrDefault(selectedIndex);

        // Subscribed only after the initial item is set, so that assignment does not run this
        // handler.
        AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
    }

    private void AssociatedObject_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        // IndexOf gives -1 when nothing is selected. That -1 re-enters the change callback, which
        // then sets SelectedItem to null.
        SelectedIndex = sender.Items.IndexOf(sender.SelectedItem);
    }
}
