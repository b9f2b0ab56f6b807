/*
 * Window view model with only an empty constructor of its own.
 */
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    internal class KeyBindingViewModel : WindowViewModel
    {
        public KeyBindingViewModel()
        {
        }
    }
}
