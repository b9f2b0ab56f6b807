/*
 * Compact view of the install execute sequence editor whose data grid is sorted by ascending
 * Sequence as soon as the control is built.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace SelraTix.UI.InstallExecuteSequence
{
    public partial class InstallExecuteSequenceEditorQuickView : UserControl
    {
        public InstallExecuteSequenceEditorQuickView()
        {
            InitializeComponent();

            this.InstallExecuteSequenceEditorDataGrid.Items.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
        }
    }
}
