// Stand-in for gong-wpf-dragdrop's DragDrop attached properties (the package is not served here):
// IsDropTarget hooks the element's WPF drop events and hands a DropInfo to the bound DropHandler,
// showing the adorner the handler picks. Drag sources and gong's default drop handler (which moves
// items between bound collections) are not part of the stand-in: without a DropHandler nothing drops.
using System;
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop),
                new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private static readonly DependencyProperty CurrentAdornerProperty =
            DependencyProperty.RegisterAttached("CurrentAdorner", typeof(Adorner), typeof(DragDrop));

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
            {
                return;
            }

            element.DragEnter -= OnDragEnter;
            element.DragOver -= OnDragOver;
            element.DragLeave -= OnDragLeave;
            element.Drop -= OnDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.DragEnter += OnDragEnter;
                element.DragOver += OnDragOver;
                element.DragLeave += OnDragLeave;
                element.Drop += OnDrop;
            }
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            if (handler != null)
            {
                handler.DragEnter(new DropInfo(sender, e));
            }
            OnDragOver(sender, e);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var handler = GetDropHandler(element);
            var dropInfo = new DropInfo(sender, e);
            handler?.DragOver(dropInfo);
            e.Effects = handler != null ? dropInfo.Effects : DragDropEffects.None;
            e.Handled = true;
            ShowAdorner(element, dropInfo);
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            RemoveAdorner(element);
            GetDropHandler(element)?.DragLeave(new DropInfo(sender, e));
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            RemoveAdorner(element);
            var handler = GetDropHandler(element);
            if (handler == null)
            {
                return;
            }

            var dropInfo = new DropInfo(sender, e);
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void ShowAdorner(UIElement element, DropInfo dropInfo)
        {
            RemoveAdorner(element);
            if (dropInfo.DropTargetAdorner == null || dropInfo.Effects == DragDropEffects.None)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                var adorner = (Adorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, element, dropInfo);
                layer.Add(adorner);
                element.SetValue(CurrentAdornerProperty, adorner);
            }
        }

        private static void RemoveAdorner(UIElement element)
        {
            if (element.GetValue(CurrentAdornerProperty) is Adorner adorner)
            {
                AdornerLayer.GetAdornerLayer(element)?.Remove(adorner);
                element.ClearValue(CurrentAdornerProperty);
            }
        }
    }
}
