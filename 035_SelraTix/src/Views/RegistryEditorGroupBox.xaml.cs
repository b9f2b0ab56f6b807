using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for RegistryEditorGroupBox.xaml
    /// </summary>
    public partial class RegistryEditorGroupBox : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="RegistryEditorGroupBox" /> class.
        /// </summary>
        public RegistryEditorGroupBox()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<RegistryEditorViewModel>();
            // Preview handler runs before the focus change completes, which lets it cancel the
            // change by marking the event handled.
            PreviewLostKeyboardFocus += OnKeyboardFocusLost;
        }

        /// <summary>
        ///     Processes Keyboard Focus lost events
        /// </summary>
        private void OnKeyboardFocusLost(object sender, KeyboardFocusChangedEventArgs e)
        {
            // True when the mouse is over some visual of this control, used as a sign that the
            // focus change came from a click inside it.
            var mouseDown = VisualTreeHelper.HitTest(this, Mouse.GetPosition(this)) != null;
            // Keeps focus where it is when a click inside this control would move it to a
            // ScrollViewer, so an edit in progress is not dropped.
            if (e.NewFocus is FrameworkElement && e.NewFocus is ScrollViewer && mouseDown)
                e.Handled = true;
        }

        #endregion
    }
}
