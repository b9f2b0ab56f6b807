/*
 * User control offering three preset buttons whose captions are set from outside through three
 * string dependency properties, so a host can label each choice in XAML or through bindings. Each
 * CLR property simply wraps GetValue and SetValue on its registered property, and each defaults to
 * null.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Interaction logic for SelectPermissionPresetView.xaml
    /// </summary>
    public partial class SelectPermissionPresetView : UserControl
    {
        /// <summary>
        /// Each property is registered under the same name as its wrapper so XAML and bindings
        /// resolve it, and the null default applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty FirstButtonTextProperty = DependencyProperty.Register("FirstButtonText", typeof(string), typeof(SelectPermissionPresetView), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SecondButtonTextProperty = DependencyProperty.Register("SecondButtonText", typeof(string), typeof(SelectPermissionPresetView), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThirdButtonTextProperty = DependencyProperty.Register("ThirdButtonText", typeof(string), typeof(SelectPermissionPresetView), new FrameworkPropertyMetadata(null));

        public SelectPermissionPresetView()
        {
            InitializeComponent();
        }

        public string FirstButtonText
        {
            get { return (string)GetValue(FirstButtonTextProperty); }
            set { SetValue(FirstButtonTextProperty, value); }
        }

        public string SecondButtonText
        {
            get { return (string)GetValue(SecondButtonTextProperty); }
            set { SetValue(SecondButtonTextProperty, value); }
        }

        public string ThirdButtonText
        {
            get { return (string)GetValue(ThirdButtonTextProperty); }
            set { SetValue(ThirdButtonTextProperty, value); }
        }
    }
}
