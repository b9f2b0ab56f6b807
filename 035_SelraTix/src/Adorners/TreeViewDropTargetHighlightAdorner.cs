using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using SelraTix.WPF.Commons;

namespace SelraTix.Adorners
{
    /// <summary>
    /// A drop highlight that, on a tree item with children, outlines only the item's own header row
    /// and not its expanded subtree.
    /// </summary>
    public class TreeViewDropTargetHighlightAdorner : DropTargetAdorner
    {
        public TreeViewDropTargetHighlightAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UIElement element = DropInfo.VisualTargetItem;
            if (element != null)
            {
                // Make a rectangle representing where we want to draw the
                // rectangle adorner around the target element
                Rect rect = Rect.Empty;

                var item = element as TreeViewItem;
                // For a tree item with children, the rect spans the full width of its subtree.
                if (item != null && VisualTreeHelper.GetChildrenCount(item) > 0)
                {
                    // If the target element has children, make a rect which spans from the
                    // top left of the target element across the width of its descendants
                    // with the height of the deepest first child
                    Rect descendantBounds = VisualTreeHelper.GetDescendantBounds(item);

                    // Size and position the rect
                    Point topLeft = item.TranslatePoint(new Point(0, 0), AdornedElement);
                    // The bounds are widened to include the item's own area, so the width covers
                    // the item as well as its descendants.
                    var boundsRect = new Rect(topLeft, item.RenderSize);
                    descendantBounds.Union(boundsRect);

                    // Indent by 1 pixel
                    topLeft.Offset(1, 0);

                    double height = item.ActualHeight;
                    // Retrieve first child
                    TreeViewItem child = VisualTreeHelpers.FindVisualChild<TreeViewItem>(item);
                    // The deepest first child gives the height of one header row, not of the whole
                    // subtree.
                    while (child != null)
                    {
                        height = child.ActualHeight;
                        child = VisualTreeHelpers.FindVisualChild<TreeViewItem>(child);
                    }

                    // Width is trimmed by the 1 px indent on each side of the outline.
                    rect = new Rect(topLeft,
                                    new Size(descendantBounds.Width - topLeft.X - 1, height)
                                   );
                }

                // If for some reason go don't have a rect, fall back to making a rect from
                // the top left of the target to the width and height of the adorned element 
                if (rect.IsEmpty)
                {
                    // Used when the target is not a tree item, or is one without visual children.
                    var adornerTopLeft = element.TranslatePoint(new Point(), AdornedElement);
                    rect = new Rect(adornerTopLeft, VisualTreeHelper.GetDescendantBounds(element).Size);
                }

                // Draw a rounded rectangle around the rect 
                drawingContext.DrawRoundedRectangle(null, Pen, rect, 2, 2);
            }
        }
    }
}
