/*
 * Turns a captured tree node or item into a WPF Visibility, based on its visibility setting and
 * exclusion flag, for one-way bindings. A node marked VisibleIfExcluded is also shown when it is
 * not excluded itself but holds an excluded node or item somewhere below it, so the path down to
 * that entry stays visible.
 */
namespace BriroVex.Models
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using SelraTix;

    public class CapturedTreeVisibilityConverter<TNode, TItem> : IValueConverter where TNode : CapturedTreeNode<TNode, TItem> where TItem : CapturedTreeItem<TNode>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Nodes are checked before items; anything else, including null, is collapsed.
            if (value is CapturedTreeNode<TNode, TItem> capturedNode)
            {
                // Special case for VisibleIfExcluded
                if (capturedNode.Visibility == CapturedTreeVisibility.VisibleIfExcluded &&
                    !capturedNode.IsExcluded &&
                    HasAtLeastOneExcludedNodeOrItem(capturedNode))
                {
                    return Visibility.Visible;
                }

                return IsDisplayed(capturedNode.Visibility, capturedNode.IsExcluded);
            }

            if (value is CapturedTreeItem<TNode> capturedItem)
            {
                return IsDisplayed(capturedItem.Visibility, capturedItem.IsExcluded);
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Visible always shows, VisibleIfIncluded shows only when not excluded, and
        /// VisibleIfExcluded shows only when excluded; any other setting collapses. For example,
        /// VisibleIfIncluded with isExcluded true gives Collapsed.
        /// </summary>
        private Visibility IsDisplayed(CapturedTreeVisibility visiblity, bool isExcluded)
        {
            return visiblity is CapturedTreeVisibility.Visible ||
                (visiblity is CapturedTreeVisibility.VisibleIfIncluded && !isExcluded) ||
                (visiblity is CapturedTreeVisibility.VisibleIfExcluded && isExcluded) ?
                Visibility.Visible :
                Visibility.Collapsed;
        }

        private bool HasAtLeastOneExcludedNodeOrItem(CapturedTreeNode<TNode, TItem> capturedNode)
        {
            bool hasAtLeastOneExcludedNodeOrItem = false;
            // The walk visits the whole subtree without stopping early. Once a match is found, the
            // per-node item scan is skipped and the flag never returns to false.
            capturedNode.WalkTreeDownWithAction(node =>
            {
                if (node.IsExcluded)
                {
                    hasAtLeastOneExcludedNodeOrItem = true;
                }

                if (!hasAtLeastOneExcludedNodeOrItem)
                {
                    if (node.Items.Any(item => item.IsExcluded))
                    {
                        hasAtLeastOneExcludedNodeOrItem = true;
                    }
                }
            });

            return hasAtLeastOneExcludedNodeOrItem;
        }
    }
}
