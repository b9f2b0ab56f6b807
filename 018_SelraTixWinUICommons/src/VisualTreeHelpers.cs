using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace SelraTix.WinUI.Commons;

/// <summary>
/// Searches of the WinUI visual tree below and above an element.
/// </summary>
public static class VisualTreeHelpers
{
    /// <summary>
    /// The nearest parent of type T in the visual tree; null when there is none.
    /// </summary>
    public static T? FindAncestor<T>(this DependencyObject element) where T : DependencyObject
    {
        for (var parent = VisualTreeHelper.GetParent(element); parent is not null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is T ancestor)
            {
                return ancestor;
            }
        }

        return null;
    }

    /// <summary>
    /// Depth-first and pre-order: the first descendant of type T that the predicate accepts (any T
    /// when there is no predicate), or null.
    /// </summary>
    public static T? FindChild<T>(DependencyObject parent, Func<T, bool>? predicate = null) where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is T childType && (predicate == null || predicate(childType)))
            {
                return childType;
            }

            // A child of type T that fails the predicate is still searched below.
            var foundChild = FindChild(child, predicate);
            if (foundChild != null)
            {
                return foundChild;
            }
        }

        return null;
    }

    /// <summary>
    /// Lazy and depth-first: every descendant of type T, each yielded before its own descendants.
    /// </summary>
    public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
        {
            yield break;
        }

        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T childType)
            {
                yield return childType;
            }

            foreach (var descendant in FindChildren<T>(child))
            {
                yield return descendant;
            }
        }
    }
}
