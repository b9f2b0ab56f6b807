// Stand-in for MahApps.Metro's MetroWindow (the package is not served here): a plain WPF Window
// with the Flyouts host the suite uses. No Metro chrome, theme or dialog overlay.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null));

        public MetroWindow()
        {
            // MahApps gives a window without flyouts in its XAML an empty FlyoutsControl.
            Flyouts = new FlyoutsControl();
        }

        public FlyoutsControl Flyouts
        {
            get => (FlyoutsControl)GetValue(FlyoutsProperty);
            set => SetValue(FlyoutsProperty, value);
        }
    }
}
