using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using SelraTix.Presentation;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// Picks the package icon among the captured applications' icons; Confirmed stays false when the
    /// window closes without Confirm.
    /// </summary>
    public class ChangeIconViewModel : WindowViewModel
    {
        private Icon _selectedIcon;

        public ChangeIconViewModel(IReadOnlyCollection<Icon> icons)
        {
            Icons = icons;
            ConfirmCommand = new CommandDelegate(() =>
            {
                Confirmed = true;
                CloseWindow();
            });
        }

        public IReadOnlyCollection<Icon> Icons { get; }

        public Icon SelectedIcon
        {
            get => _selectedIcon;
            set => SetProperty(ref _selectedIcon, value);
        }

        public bool Confirmed { get; private set; }

        public ICommand ConfirmCommand { get; }
    }
}
