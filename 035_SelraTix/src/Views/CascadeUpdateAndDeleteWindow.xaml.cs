using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace SelraTix.Views
{
    /// <summary>
    /// Confirms a cascade update or delete (CascadeUpdateViewModel, CascadeDeleteViewModel).
    /// </summary>
    public partial class CascadeUpdateAndDeleteWindow : MetroWindow
    {
        private static readonly DependencyProperty OnWindowClosingCommandProperty =
            DependencyProperty.Register("OnWindowClosingCommand", typeof(ICommand), typeof(CascadeUpdateAndDeleteWindow));

        public CascadeUpdateAndDeleteWindow()
        {
            InitializeComponent();

            // Closing the window by any means runs the view model's closing command.
            SetBinding(OnWindowClosingCommandProperty, new Binding("OnWindowClosingCommand"));
            Closing += (o, e) =>
            {
                var command = (ICommand)GetValue(OnWindowClosingCommandProperty);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            };
        }
    }
}
