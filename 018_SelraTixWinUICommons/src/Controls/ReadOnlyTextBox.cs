namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// This controls Looks like a TextBox but can only be read
/// </summary>
public class ReadOnlyTextBox : Microsoft.UI.Xaml.Controls.TextBox
{

}
