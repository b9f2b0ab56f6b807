// Stand-in for MahApps.Metro's TreeHelper (the package is not served here): the visual/logical tree
// searches the suite calls, done over WPF's VisualTreeHelper and LogicalTreeHelper.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// Finds the first descendant of type T (depth first) whose Name is childName, or the first
        /// descendant of type T when childName is empty.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed)
                {
                    if (string.IsNullOrEmpty(childName) || (child is FrameworkElement fe && fe.Name == childName))
                    {
                        return typed;
                    }
                }

                T found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// All descendants of type T: visual children where the element has them, else logical ones
        /// (unless forceUsingTheVisualTreeHelper).
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source, bool forceUsingTheVisualTreeHelper = false) where T : DependencyObject
        {
            if (source == null)
            {
                yield break;
            }

            foreach (DependencyObject child in GetChildObjects(source, forceUsingTheVisualTreeHelper))
            {
                if (child is T typed)
                {
                    yield return typed;
                }

                foreach (T descendant in FindChildren<T>(child, forceUsingTheVisualTreeHelper))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<DependencyObject> GetChildObjects(DependencyObject parent, bool forceUsingTheVisualTreeHelper)
        {
            if (!forceUsingTheVisualTreeHelper && (parent is ContentElement || parent is FrameworkElement))
            {
                foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                {
                    if (obj is DependencyObject depObj)
                    {
                        yield return depObj;
                    }
                }
            }
            else if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }
    }
}
