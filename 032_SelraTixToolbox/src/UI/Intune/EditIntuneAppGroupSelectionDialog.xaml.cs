/*
 * Filters a table of groups by display name and waits for typing to pause before applying the
 * filter. The constructor hooks the text box and registers FilterGroups as the table's filter
 * predicate. Each keystroke cancels any pending delay and starts a new 250 ms one. Only a delay
 * that runs to the end refreshes the table, which then calls FilterGroups for each row against the
 * current text.
 */
namespace SelraTix.Toolbox.UI.Intune
{
    using global::Microsoft.UI.Xaml.Markup;
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Automation.Peers;
    using global::Microsoft.UI.Xaml.Controls;
    using global::Microsoft.UI.Xaml.Controls.Primitives;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Input;
    using global::Microsoft.UI.Xaml.Media;
    using global::Microsoft.UI.Xaml.Navigation;
    using global::Microsoft.UI.Xaml.Shapes;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Runtime.CompilerServices;
    using global::System.Threading.Tasks;
    using global::System.Threading;
    using global::WinUI.TableView;
    using global::SelraTix.Commons;
    using global::SelraTix.WinUI.Commons.Controls;
    using global::Windows.Foundation;
    /// <summary>
    /// A user control.
    /// </summary>
    public partial class EditIntuneAppGroupSelectionDialog : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// Holds the token source for the pending delay; it is null when no delay is waiting.
        /// </summary>
        private CancellationTokenSource _filterCancellationTokenSource;

        public EditIntuneAppGroupSelectionDialog()
        {
            this.InitializeComponent();
            FilterTextBox.TextChanged += FilterTextBox_TextChanged;
            GroupSelectionDataGrid.FilterDescriptions.Add(new FilterDescription(string.Empty, FilterGroups));
        }

        internal IntuneAppGroupSelection? ViewModel => DataContext as IntuneAppGroupSelection;

        private async void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any pending filter?
            _filterCancellationTokenSource?.Cancel();
            _filterCancellationTokenSource = new CancellationTokenSource();
            try
            {
                // For example, three keystrokes 100 ms apart cancel the first two delays, so the
                // table refreshes once, 250 ms after the last keystroke.
                await Task.Delay(250, _filterCancellationTokenSource.Token);
            }
            catch
            {
                // A cancelled delay means newer text arrived, and the newer call handles the
                // refresh.
                return;
            }
            
            _filterCancellationTokenSource = null;
            GroupSelectionDataGrid.RefreshFilter();
        }

        private bool FilterGroups(object item)
        {
            var filter = FilterTextBox.Text;
            // An empty filter shows every row.
            if (filter.IsEmpty())
            {
                return true;
            }

            if (item is not IntuneAppGroup intuneAppGroup)
            {
                return false;
            }

            if (intuneAppGroup.Group.DisplayName.IsEmpty())
            {
                return false;
            }

            // For example, the filter "sales" matches "All Sales Staff".
            return intuneAppGroup.Group.DisplayName.Contains(filter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
