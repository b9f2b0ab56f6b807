/*
 * Turns a view model into a page by looking up its type and navigating the ScriptExplorerWindow's
 * content frame, with the view model passed as the navigation parameter. Content whose exact type
 * is not registered is ignored.
 */
using Microsoft.UI.Xaml.Media.Animation;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.Navigation;
using System;
using System.Collections.Generic;

namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

internal class QuickActionsNavigationService : INavigationService
{
    private readonly WindowProvider<ScriptExplorerWindow> _windowProvider;
    /// <summary>
    /// The lookup uses GetType(), so a subclass of a registered view model finds no page.
    /// </summary>
    private static readonly Dictionary<Type, Type> NavigationRegistry = new()
    {
        [typeof(QuickActionsPageViewModel)] = typeof(QuickActionsPage),
        [typeof(SetADTRegistryKeyQuickActionViewModel)] = typeof(SetADTRegistryKeyQuickActionPage),
        [typeof(FirewallRuleQuickActionViewModel)] = typeof(FirewallRuleQuickActionPage)
    };

    public QuickActionsNavigationService(WindowProvider<ScriptExplorerWindow> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    public void Navigate(object content)
    {
        if (NavigationRegistry.TryGetValue(content.GetType(), out Type? pageType))
        {
            // The list page slides in from the left, as a return, and action pages slide in from
            // the right.
            SlideNavigationTransitionEffect transitionEffect = content is QuickActionsPageViewModel
                ? SlideNavigationTransitionEffect.FromLeft
                : SlideNavigationTransitionEffect.FromRight;

            var slideNavigationTransitionInfo = new SlideNavigationTransitionInfo()
            {
                Effect = transitionEffect
            };

            // The window is fetched from the provider on each navigation rather than being cached.
            _windowProvider.Provide().ContentFrame.Navigate(pageType, content, slideNavigationTransitionInfo);
        }
    }
}
