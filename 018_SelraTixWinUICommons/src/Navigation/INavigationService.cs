namespace SelraTix.WinUI.Commons.Navigation
{
    /// <summary>
    /// Shows the page registered for a navigable view model in the app's navigation host.
    /// </summary>
    public interface INavigationService
    {
        void Navigate(INavigableViewModel viewModel, NavigationOptions? options = null);
    }
}
