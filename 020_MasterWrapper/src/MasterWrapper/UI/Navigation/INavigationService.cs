/*
 * Navigates to a content object of any type that the caller supplies.
 */
namespace MasterWrapper.UI.Navigation;

interface INavigationService
{
    void Navigate(object content);
}
