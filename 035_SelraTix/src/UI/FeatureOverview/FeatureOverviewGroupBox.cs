/*
 * Binds the feature overview group box to its view model and, while the pointer is over it,
 * cancels any focus move to a ScrollViewer so the focused element keeps focus.
 */
using SelraTix.Commons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Interaction logic for FeatureOverviewGroupBox.xaml
    /// </summary>
    public partial class FeatureOverviewGroupBox : UserControl
    {
        public FeatureOverviewGroupBox()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<FeatureOverviewViewModel>();
            this.PreviewLostKeyboardFocus += OnKeyboardFocusLost;
        }

        private void OnKeyboardFocusLost(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Hit test at the current pointer position; null means the pointer is outside this
            // control, for example when focus moves by keyboard.
            bool wasClickedWithMouse = VisualTreeHelper.HitTest(this, Mouse.GetPosition(this)) != null;

            if (e.NewFocus is FrameworkElement newFocusedControl && newFocusedControl is ScrollViewer && wasClickedWithMouse)
            {
                e.Handled = true;
            }
        }
    }
}
