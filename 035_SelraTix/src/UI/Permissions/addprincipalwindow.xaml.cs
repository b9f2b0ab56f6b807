/*
 * Holds the code-behind for a dialog that adds a principal, and the view model bound to it.
 * Confirm sets Confirmed to true and then closes the window. Cancel only closes it, so Confirmed
 * stays false. Callers read Confirmed and Principal once the window has closed.
 */
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.Permissions
{
  using ViewModels;
  using Presentation;

  /// <summary>
  /// Interaction logic for AddPrincipalWindow.xaml
  /// </summary>
  public partial class AddPrincipalWindow : MetroWindow
  {
    public AddPrincipalWindow()
    {
      InitializeComponent();
    }
  }

  class AddPrincipalWindowViewModel : WindowViewModel
  {
    public AddPrincipalWindowViewModel()
    {
      ConfirmCommand = new CommandDelegate(() =>
      {
        // Confirmed is set before CloseWindow, so it is already true by the time the caller's
        // modal wait returns.
        Confirmed = true;
        CloseWindow();
      });
      CancelCommand = new CommandDelegate(Cancel);
    }

    public System.Windows.Input.ICommand ConfirmCommand { get; private set; }

    public System.Windows.Input.ICommand CancelCommand { get; private set; }

    public bool Confirmed { get; private set; }

    private void Cancel() => CloseWindow();

    /// <summary>
    /// Exposes the shared dictionary from PermissionConstants directly rather than building a copy
    /// for each view model.
    /// </summary>
    public IReadOnlyDictionary<string, string> PredefinedPrincipals => PermissionConstants.PredefinedPrincipalsDict;

    public string Principal { get; set; }
  }
}
