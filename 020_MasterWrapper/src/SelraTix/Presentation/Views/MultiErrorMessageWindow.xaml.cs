/*
 * Code-behind for a MetroWindow whose content comes from XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace SelraTix.Presentation.Views
{
	/// <summary>
	/// Interaction logic for MultiErrorMessageWindow.xaml
	/// </summary>
	public partial class MultiErrorMessageWindow : MetroWindow
	{
		public MultiErrorMessageWindow()
		{
			InitializeComponent();
		}
	}
}
