// Stand-in for gong-wpf-dragdrop's drop-target adorners (the package is not served here): the base
// an adorner type derives from and the two built-in adorner types a drop handler can choose.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
            AllowDrop = false;
            SnapsToDevicePixels = true;
        }

        public DropInfo DropInfo { get; set; }

        public Pen Pen { get; set; } = new Pen(Brushes.Gray, 2);
    }

    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    /// <summary>Outlines the target item.</summary>
    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UIElement item = DropInfo.VisualTargetItem;
            if (item != null)
            {
                var topLeft = item.TranslatePoint(new Point(), AdornedElement);
                drawingContext.DrawRoundedRectangle(null, Pen, new Rect(topLeft, item.RenderSize), 2, 2);
            }
        }
    }

    /// <summary>Draws a line at the insert gap.</summary>
    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (DropInfo.VisualTargetItem is FrameworkElement item)
            {
                var topLeft = item.TranslatePoint(new Point(), AdornedElement);
                double y = DropInfo.InsertAfterTargetItem ? topLeft.Y + item.ActualHeight : topLeft.Y;
                drawingContext.DrawLine(Pen, new Point(topLeft.X, y), new Point(topLeft.X + item.ActualWidth, y));
            }
        }
    }
}
