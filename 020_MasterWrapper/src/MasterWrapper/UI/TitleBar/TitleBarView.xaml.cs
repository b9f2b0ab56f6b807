/*
 * Turns the blueprint lookup's completion flag, fault flag and result into visibilities for four
 * title bar indicators: loading, default, found and failed. For every combination of inputs,
 * exactly one of them is visible.
 */
#pragma warning disable 1591

namespace MasterWrapper.UI.TitleBar
{
    internal sealed partial class TitleBarView : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        internal TitleBarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a TitleBarViewModel, because the as cast yields null
        /// instead of throwing.
        /// </summary>
        private TitleBarViewModel ViewModel => DataContext as TitleBarViewModel;

        private global::Microsoft.UI.Xaml.Visibility GetBlueprintsLoadingVisibility(bool isCompleted)
        {
            // Loading stays visible until completion, whether the lookup later faults or not.
            return isCompleted ? global::Microsoft.UI.Xaml.Visibility.Collapsed : global::Microsoft.UI.Xaml.Visibility.Visible;
        }

        private global::Microsoft.UI.Xaml.Visibility GetBlueprintsDefaultIconVisibility(bool isCompleted, bool isFaulted, global::SelraTix.Blueprints.Api.Models.Blueprint? blueprint)
        {
            // A completed, unfaulted lookup with no blueprint, e.g. (true, false, null), shows the
            // default icon.
            return isCompleted && !isFaulted && blueprint is null ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed;
        }

        private global::Microsoft.UI.Xaml.Visibility GetBlueprintsFoundIconVisibility(bool isCompleted, bool isFaulted, global::SelraTix.Blueprints.Api.Models.Blueprint? blueprint)
        {
            return isCompleted && !isFaulted && blueprint is not null ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed;
        }

        private global::Microsoft.UI.Xaml.Visibility GetBlueprintsFailedIconVisibility(bool isCompleted, bool isFaulted)
        {
            // Once completed, a fault shows this icon regardless of any blueprint value.
            return isCompleted && isFaulted ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed;
        }
    }
}

#pragma warning restore 1591
