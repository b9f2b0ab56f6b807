// Stand-in for MahApps.Metro's FlyoutsControl (the package is not served here): the ItemsControl
// that holds a MetroWindow's flyouts.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class FlyoutsControl : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item) => item is Flyout;

        protected override DependencyObject GetContainerForItemOverride() => new Flyout();
    }
}
