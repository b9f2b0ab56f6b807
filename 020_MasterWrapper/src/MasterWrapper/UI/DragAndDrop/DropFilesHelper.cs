using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace MasterWrapper.UI.DragAndDrop;

/// <summary>
/// Attached property that lets files be dropped on an element: the element's DataContext, when it
/// is an IDropTarget or IAsyncDropTarget, decides whether it accepts them and handles the drop.
/// </summary>
internal class DropFilesHelper
{
    public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
        "AllowDrop", typeof(bool), typeof(DropFilesHelper), new PropertyMetadata(false, OnAllowDropChanged));

    public static bool GetAllowDrop(DependencyObject element) => (bool)element.GetValue(AllowDropProperty);

    public static void SetAllowDrop(DependencyObject element, bool value) => element.SetValue(AllowDropProperty, value);

    private static void OnAllowDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
        {
            return;
        }

        element.DragOver -= Element_DragOver;
        element.Drop -= Element_Drop;
        element.AllowDrop = (bool)e.NewValue;
        if (element.AllowDrop)
        {
            element.DragOver += Element_DragOver;
            element.Drop += Element_Drop;
        }
    }

    private static async void Element_DragOver(object sender, DragEventArgs e)
    {
        var deferral = e.GetDeferral();
        try
        {
            var dragInfo = new DragInfo(await GetFilePathsAsync(e.DataView));
            switch ((sender as FrameworkElement)?.DataContext)
            {
                case IDropTarget target:
                    target.DragOver(dragInfo);
                    break;
                case IAsyncDropTarget asyncTarget:
                    asyncTarget.DragOver(dragInfo);
                    break;
            }

            e.AcceptedOperation = dragInfo.AcceptedOperation;
        }
        finally
        {
            deferral.Complete();
        }
    }

    private static async void Element_Drop(object sender, DragEventArgs e)
    {
        var dragInfo = new DragInfo(await GetFilePathsAsync(e.DataView));
        switch ((sender as FrameworkElement)?.DataContext)
        {
            case IDropTarget target:
                target.Drop(dragInfo);
                break;
            case IAsyncDropTarget asyncTarget:
                await asyncTarget.DropAsync(dragInfo);
                break;
        }
    }

    private static async Task<IEnumerable<string>> GetFilePathsAsync(DataPackageView dataView)
    {
        if (!dataView.Contains(StandardDataFormats.StorageItems))
        {
            return Array.Empty<string>();
        }

        var items = await dataView.GetStorageItemsAsync();
        return items.Select(item => item.Path).ToList();
    }
}
