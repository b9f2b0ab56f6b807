using System;
using System.Windows;
using System.Windows.Media;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The installer window; its DataContext is an InstallerWindowViewModel.
	/// </summary>
	public partial class InstallerWindow : Window
	{
		public InstallerWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Colours the window's accent (the primary button and the progress bar) with a colour such as
		/// "#FF0078D7" or "SteelBlue"; an empty or unreadable value keeps the default accent.
		/// </summary>
		public InstallerWindow WithPrimaryAccent(string? primaryAccent)
		{
			if (string.IsNullOrWhiteSpace(primaryAccent))
			{
				return this;
			}

			try
			{
				Resources["PrimaryAccentBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(primaryAccent));
			}
			catch (FormatException)
			{
			}

			return this;
		}
	}
}
