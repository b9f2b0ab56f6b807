// Stand-in for gong-wpf-dragdrop's drop-target contract (the package is not served here). The
// handlers of the suite implement either the old two-method form or the newer one with
// DragEnter/DragLeave/DropHint, so those three have empty default bodies as in gong 3.x+.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo)
        {
        }

        void DragOver(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo)
        {
        }

        void Drop(IDropInfo dropInfo);

        void DropHint(IDropHintInfo dropHintInfo)
        {
        }
    }

    public interface IDropInfo
    {
        /// <summary>The dragged data: the dragged item(s) or, for a drag from outside, the IDataObject.</summary>
        object Data { get; }

        /// <summary>The item under the mouse, or null.</summary>
        object TargetItem { get; }

        /// <summary>The gap index the drop would insert at.</summary>
        int InsertIndex { get; }

        UIElement VisualTargetItem { get; }

        DragDropEffects Effects { get; set; }

        /// <summary>The DropTargetAdorner type to show, e.g. DropTargetAdorners.Insert.</summary>
        Type DropTargetAdorner { get; set; }
    }

    public interface IDropHintInfo
    {
    }
}
