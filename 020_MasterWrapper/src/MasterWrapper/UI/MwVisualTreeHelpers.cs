/*
 * Static helpers that walk the WPF visual tree. FindAncestor climbs through the parents, FindChild
 * returns the first matching descendant in depth-first order, and FindChildren lazily yields every
 * matching descendant.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MasterWrapper.UI;

public static class MwVisualTreeHelpers
{

    public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
    {
        // The search begins at the parent, so current itself is never returned even when it is a
        // T. The method returns null when no ancestor matches.
        current = VisualTreeHelper.GetParent(current);
        while (current != null)
        {
            if (current is T)
                return (T)current;
            current = VisualTreeHelper.GetParent(current);
        }
        return null;
    }

    public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
    {
        // Confirm parent is valid.
        if (parent == null)
        {
            return null;
        }
        T foundChild = null;
        int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
        // The search is depth-first, so a non-matching child is searched fully before its next
        // sibling. For children A, which holds a T inside it, and B, which is a T, the T inside A
        // is returned.
        for (int i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            // If the child is not of the request child type child.
            if (child is not T childType)
            {
                // recursively drill down the tree.
                foundChild = FindChild<T>(child);
                // If the child is found, break so we do not overwrite the found child.
                if (foundChild != null)
                {
                    break;
                }
            }
            else
            {
                // Child element found.
                foundChild = (T)child;
                break;
            }
        }
        return foundChild;
    }

    public static IEnumerable<T> FindChildren<T>(DependencyObject depObj) where T : DependencyObject
    {
        if (depObj != null)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                    yield return (T)child;
                // Descendants of a match are still searched, so nested T elements are all yielded,
                // each parent before its children.
                foreach (T childOfChild in FindChildren<T>(child))
                    yield return childOfChild;
            }
        }
    }
}
