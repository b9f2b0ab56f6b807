/*
 * Code-behind for a logo window at startup; the user can move the window by dragging it anywhere
 * with the left mouse button.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.UI.StartupWindow
{
  using Presentation;
  using ViewModels;
  using Services;

  /// <summary>
  /// Interaction logic for StartupWindowLogo.xaml
  /// </summary>
  public partial class StartupWindowLogo : MetroWindow
  {
    public StartupWindowLogo()
    {
      InitializeComponent();
    }

    private void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Only a left-button press starts DragMove; other buttons are ignored.
      if (e.ChangedButton == MouseButton.Left)
        this.DragMove();
    }
  }
}
