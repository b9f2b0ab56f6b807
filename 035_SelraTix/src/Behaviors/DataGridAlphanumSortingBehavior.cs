/*
 * Reuses the shared alphanumeric DataGrid sorting behavior unchanged under this project's
 * namespace.
 */
using System.Windows.Controls;

namespace SelraTix.Behaviors
{
    public class DataGridAlphanumSortingBehavior : WPF.Commons.Behaviors.DataGridAlphanumSortingBehavior
    {
        public DataGridAlphanumSortingBehavior() : base() { }
    }
}
