/*
 * Opens the function list or a single function's page in the docs window's content frame, choosing
 * the page from the exact runtime type of the content object. Going to the function list slides in
 * from the left; any other page slides in from the right. The call does nothing if the window has
 * not been provided yet or the content type is not registered.
 */
using System;
using System.Collections.Generic;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.Navigation;
using Microsoft.UI.Xaml.Media.Animation;

namespace MasterWrapper.UI.PsadtDocs;

internal class PsadtDocsNavigationService : INavigationService
{
    private readonly WindowProvider<PsadtDocsWindow> _windowProvider;

    public PsadtDocsNavigationService(WindowProvider<PsadtDocsWindow> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    public void Navigate(object content)
    {
        // Without a provided window there is no frame to navigate, so the request is dropped
        // silently.
        if (!_windowProvider.IsProvided) return;

        var contentType = content.GetType();
        // The lookup uses content.GetType(), so subclasses of a registered type are not matched,
        // and null content throws.
        if (NavigationRegistry.TryGetValue(contentType, out var pageType))
        {
            var transitionEffect = content is PsadtDocsWindowViewModel
                ? SlideNavigationTransitionEffect.FromLeft
                : SlideNavigationTransitionEffect.FromRight;
            _windowProvider.Provide().ContentFrame.Navigate(pageType, content, new SlideNavigationTransitionInfo
            {
                Effect = transitionEffect
            });
        }
    }

    /// <summary>
    /// Maps each content type to the page type that is passed to Frame.Navigate.
    /// </summary>
    private static readonly Dictionary<Type, Type> NavigationRegistry = new()
    {
        { typeof(PsadtDocsWindowViewModel), typeof(PsadtFunctionsPage) },
        { typeof(PsadtFunctionItem), typeof(PsadtFunctionPage) }
    };
}
