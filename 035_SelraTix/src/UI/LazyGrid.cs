/*
 * Shows one UserControl at a time inside a grid and keeps earlier ones as collapsed children, so
 * switching back reuses the earlier instance and its state instead of adding another. Setting
 * DisplayedControl to a resource key drives each switch. DisplayedContent remembers the visible
 * child so the next switch can collapse it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MahApps.Metro.Controls;

namespace SelraTix.UI
{
    public class LazyGrid : Grid
    {
        #region Dependency Properties

        public static readonly DependencyProperty DisplayedControlProperty = DependencyProperty.RegisterAttached("DisplayedControl", typeof(object), typeof(LazyGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleDisplayedControlPropertyChange));
        public object DisplayedControl {
            get { return GetValue(DisplayedControlProperty); }
            set { SetValue(DisplayedControlProperty, value); }
        }

        public UserControl DisplayedContent { get; set; }
        private static void HandleDisplayedControlPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = (LazyGrid)d;
            // The new value is used as a resource key. A null value, a missing resource or one
            // that isn't a UserControl leaves the current child showing.
            var source = parent.GetValue(DisplayedControlProperty) == null ? null : parent.TryFindResource(parent.GetValue(DisplayedControlProperty));
            var newControl = source as UserControl;
            if (newControl == null) return;

            // hide the current control, then show an already loaded one or load the new one
            var loadedControl = parent.FindChildren<UserControl>().Where(control => control.GetType() == newControl.GetType()).FirstOrDefault();
            if (parent.DisplayedContent != null) {
                parent.DisplayedContent.Visibility = Visibility.Collapsed;
            }
            // Matching is by exact type, so keys whose resources share a type share one child. For
            // example, switching from key A to key B of the same type collapses the first child
            // and then shows it again.
            if (loadedControl != null) {
                loadedControl.Visibility = Visibility.Visible;
                parent.DisplayedContent = loadedControl;
            } else {
                parent.Children.Add(newControl);
                parent.DisplayedContent = newControl;
            }
        }
        #endregion
    }
}
