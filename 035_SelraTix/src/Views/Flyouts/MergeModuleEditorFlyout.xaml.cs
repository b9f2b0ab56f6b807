/*
 * After the flyout finishes closing, returns keyboard focus to the main window's merge module data
 * grid. When a row is selected, focus goes on to that row's first cell. The view model comes from
 * DependencyManager at construction.
 */
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System.Windows;
using System.Windows.Controls;
using SelraTix.UI.MergeModules;

namespace SelraTix.Views.Flyouts
{
	public partial class MergeModuleEditorFlyout:Flyout
	{
		public MergeModuleEditorFlyout()
		{
			InitializeComponent();

			DataContext = DependencyManager.Find<MergeModuleEditorViewModel>();
		}

		private void Flyout_ClosingFinished( object sender,RoutedEventArgs e )
		{
			var dataGrid = TreeHelper.FindChild<DataGrid>( Application.Current.MainWindow,"mergeModuleEditorDataGrid" );
			dataGrid.UpdateLayout();
			dataGrid.Focus();

			var selectedItem = dataGrid.SelectedItem;
			if( dataGrid.SelectedItem != null )
			{
				var row = dataGrid.ItemContainerGenerator.ContainerFromItem( selectedItem ) as DataGridRow;
				// A virtualized row may have no container yet. Scrolling it into view creates one,
				// so the lookup is tried again.
				if( row == null )
				{
					dataGrid.ScrollIntoView( selectedItem );
					row = dataGrid.ItemContainerGenerator.ContainerFromItem( selectedItem ) as DataGridRow;
				}

				if( row != null )
				{
					var cell = VisualTreeHelpers.FindCell( dataGrid,row,0 );
					if( cell != null )
					{
						cell.Focus();
					}
				}
			}
		}
	}
}
