using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.Blueprints;
using MasterWrapper.UI.PsadtDocs;
using MasterWrapper.UI.ScriptExplorer;
using Microsoft.UI.Xaml;
using Windows.Graphics;

namespace MasterWrapper.UI;

/// <summary>
/// Window placement and custom title bar helpers of the app's windows (018's WindowExtensions set
/// the title, icon and caption buttons).
/// </summary>
internal static class WindowHelpers
{
    /// <summary>
    /// Sizes the window and centres it over another window.
    /// </summary>
    public static void MoveAndResizeRelativeTo(this AppWindow appWindow, AppWindow owner, System.Drawing.Size size)
    {
        var x = owner.Position.X + (owner.Size.Width - size.Width) / 2;
        var y = owner.Position.Y + (owner.Size.Height - size.Height) / 2;
        appWindow.MoveAndResize(new RectInt32(Math.Max(0, x), Math.Max(0, y), size.Width, size.Height));
    }

    /// <summary>
    /// Lets clicks through the drag region of the title bar to the given elements, and keeps their
    /// regions current when the title bar is laid out again.
    /// </summary>
    public static void ConfigureClickableTitleBarElements(WindowId windowId, FrameworkElement titleBar, IEnumerable<FrameworkElement> elements)
    {
        var clickable = elements.ToList();
        void Update()
        {
            var scale = titleBar.XamlRoot?.RasterizationScale ?? 1d;
            var rects = clickable
                .Where(element => element.Visibility == Visibility.Visible && element.XamlRoot is not null)
                .Select(element =>
                {
                    var bounds = element.TransformToVisual(null).TransformBounds(new Windows.Foundation.Rect(0, 0, element.ActualWidth, element.ActualHeight));
                    return new RectInt32((int)(bounds.X * scale), (int)(bounds.Y * scale), (int)(bounds.Width * scale), (int)(bounds.Height * scale));
                })
                .ToArray();
            InputNonClientPointerSource.GetForWindowId(windowId).SetRegionRects(NonClientRegionKind.Passthrough, rects);
        }

        titleBar.Loaded += (_, _) => Update();
        titleBar.SizeChanged += (_, _) => Update();
    }

    /// <summary>
    /// The app's window that shows the element, among those already created; null when none does.
    /// </summary>
    public static Window? FindHostWindow(this UIElement element)
    {
        Window?[] windows = [ProvidedWindow<MainWindow>(), ProvidedWindow<ScriptExplorerWindow>(), ProvidedWindow<BlueprintsWindow>(), ProvidedWindow<PsadtDocsWindow>()];
        return windows.FirstOrDefault(window => window?.Content?.XamlRoot is { } root && ReferenceEquals(root, element.XamlRoot));
    }

    private static T? ProvidedWindow<T>() where T : Window
    {
        var provider = Ioc.Default.GetService<WindowProvider<T>>();
        return provider is { IsProvided: true } ? provider.Provide() : null;
    }

}
