/*
 * Sends navigation away from this page to the view model's Templates commands. The destination
 * page type is mapped to a main-menu id, so the view model can cancel the navigation and take it
 * over. After the page is left, the view model is told where navigation went.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.Templates.Items;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace MasterWrapper.UI.Templates;

public sealed partial class TemplatePage : Page
{
    public TemplatePage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        // Special Case
        MainMenuPageItemId destinationPageId = MainMenuPage.PageTypeToPageId(e.SourcePageType);

        // The cast throws if DataContext holds another type, but a null DataContext passes through
        // and leaves navigation alone.
        TemplateViewModel viewModel = (TemplateViewModel)DataContext!;

        // When the command accepts the destination, the frame's navigation is cancelled first,
        // then the command runs to decide what happens next.
        if ((viewModel is not null) && viewModel.Templates.NavigatingFromCommand.CanExecute(destinationPageId))
        {
            e.Cancel = true;

            viewModel.Templates.NavigatingFromCommand.Execute(destinationPageId);
        }
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        // Special Case
        MainMenuPageItemId destinationPageId = MainMenuPage.PageTypeToPageId(e.SourcePageType);

        TemplateViewModel viewModel = (TemplateViewModel)DataContext!;

        // Navigation has already finished here, so nothing is cancelled and the view model only
        // gets the destination id.
        if ((viewModel is not null) && viewModel.Templates.NavigatedFromCommand.CanExecute(destinationPageId))
        {
            viewModel.Templates.NavigatedFromCommand.Execute(destinationPageId);
        }
    }
}
