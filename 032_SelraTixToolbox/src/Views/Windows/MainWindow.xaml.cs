/*
 * Code-behind for the main window. It binds the navigation and dialog services to the window's own
 * controls and trims menu item widths once the window source exists. It also forwards executed
 * commands to whichever page is visible and lets Escape close an open content dialog. Forwarding
 * raises the same event again on a page, so a flag keeps the window from re-handling its own
 * forwarded event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelraTix.WPF.Commons;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace SelraTix.Toolbox.Views.Windows
{
    /// <summary>
    /// MainWindow class.
    /// </summary>
    public partial class MainWindow : FluentWindow
    {
        private bool _isRoutingCommand;

        public MainWindow(INavigationService navigationService, IContentDialogService contentDialogService)
        {
            this.InitializeComponent();
            FocusVisualStyleRemover.Execute();

            // The services are bound in the constructor, before any navigation or dialog call
            // could reach them.
            navigationService.SetNavigationControl(this.RootNavigation);
            contentDialogService.SetContentPresenter(this.RootContentDialog);

            // The menu item search is deferred to SourceInitialized rather than run here in the
            // constructor.
            this.SourceInitialized += this.MainWindow_SourceInitialized;
        }

        private void MainWindow_SourceInitialized(object? sender, EventArgs e)
        {
            var menuItems = new List<NavigationViewItem>();
            menuItems.AddRange(this.RootNavigation.MenuItems.OfType<NavigationViewItem>());
            menuItems.AddRange(this.RootNavigation.FooterMenuItems.OfType<NavigationViewItem>());


            foreach (NavigationViewItem navigationViewItem in menuItems)
            {
               // Setting MainBorder's MinWidth to 0 lets each item shrink below its template
               // minimum; items without that border are left untouched.
               var control =  VisualTreeHelpers.FindVisualChild<Border>(navigationViewItem, child => "MainBorder".Equals(child.Name));
               if (control != null)
                   control.MinWidth = 0;
            }
        }

        /// <summary>
        /// Routes commands to the currently active page.
        /// </summary>
        private void RouteCommandToActivePage(object sender, ExecutedRoutedEventArgs e)
        {
            // Raising e on the page can bubble back to this handler, and the flag makes that
            // nested call return at once instead of recursing.
            if (this._isRoutingCommand)
                return;

            try
            {
                this._isRoutingCommand = true;

                if (this.RootNavigation.SelectedItem is NavigationViewItem)
                {
                    // The first visible Page under the navigation control counts as the active
                    // page; if none is found, the command is dropped.
                    var routedCommandSenderParent = VisualTreeHelpers.FindVisualChild<Page>(this.RootNavigation, p => p.IsVisible);
                    if (routedCommandSenderParent == null)
                        return;

                    routedCommandSenderParent.RaiseEvent(e);
                }
            }
            finally
            {
                // The reset sits in finally so an exception from the page's handler can't leave
                // routing permanently blocked.
                this._isRoutingCommand = false;
            }
        }

        /// <summary>
        /// Handles Escape key to close content dialogs.
        /// </summary>
        private void RootContentDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && this.RootContentDialog.IsVisible)
            {
                // Close any visible content dialog on Escape
                if (this.RootContentDialog.Content is ContentDialog dialog)
                {
                    // Marking the key handled keeps the Escape press from reaching other handlers
                    // once the dialog is closing.
                    e.Handled = true;
                    dialog.Hide(ContentDialogResult.None);
                }
            }
        }
    }
}
