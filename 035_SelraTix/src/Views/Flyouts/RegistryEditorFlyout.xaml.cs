/*
 * Code-behind for a flyout that takes over the RegistryEditorViewModel of the main window's
 * RegistryEditorView while open and returns it on close. Both directions capture the selected item
 * and registry, detach the view model from its current editor, bind it to the other one and
 * re-apply the selection. This way the view model is never bound to both editors at once.
 */
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using MahApps.Metro.Controls;
using System;
using System.Windows;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for RegistryEditorFlyout.xaml
    /// </summary>
    public partial class RegistryEditorFlyout : Flyout
    {
        public RegistryEditorFlyout()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<RegistryFlyoutController>();

            // Left unbound until the flyout opens and borrows the view model from the main
            // window's editor.
            registryEditor.DataContext = null;

            IsOpenChanged += new RoutedEventHandler(OnOpenedChanged);
        }

        public void OnOpenedChanged(object sender, EventArgs args)
        {
            var activeRegistryEditorView = VisualTreeHelpers.FindVisualChild<RegistryEditorView>(WindowManager.GetMainWindow());
            if (IsOpen)
            {
                var viewModel = activeRegistryEditorView.DataContext as RegistryEditorViewModel;
                var selectedItem = viewModel.SelectedItem;
                var selectedRegistry = viewModel.SelectedRegistry;

                activeRegistryEditorView.DataContext = null;

                registryEditor.DataContext = viewModel;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }

                viewModel.SelectedRegistry = selectedRegistry;
            }
            else
            {
                var viewModel = registryEditor.DataContext as RegistryEditorViewModel;
                var selectedItem = viewModel.SelectedItem;
                var selectedRegistry = viewModel.SelectedRegistry;

                registryEditor.DataContext = null;

                // Returning the view model restores the selection unconditionally, with no check
                // of other window state.
                activeRegistryEditorView.DataContext = viewModel;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }

                viewModel.SelectedRegistry = selectedRegistry;
            }
        }
    }
}
