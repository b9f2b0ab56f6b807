/*
 * Extends the WinUI NumberBox so each text change in its templated input box updates Value when
 * the text parses.
 */
namespace SelraTix.WinUI.Commons.Controls;

public class NumberBox : Microsoft.UI.Xaml.Controls.NumberBox
{
    Microsoft.UI.Xaml.Controls.TextBox _inputBox;

    protected override void OnApplyTemplate()
    {
        // Detaches from the previous template part so a re-applied template leaves no stale
        // handler.
        if (_inputBox is not null)
        {
            _inputBox.TextChanged -= InputBox_TextChanged;
            _inputBox = null;
        }

        base.OnApplyTemplate();

        if (GetTemplateChild("InputBox") is Microsoft.UI.Xaml.Controls.TextBox inputBox)
        {
            _inputBox = inputBox;
            _inputBox.TextChanged += InputBox_TextChanged;
        }
    }

    private void InputBox_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
    {
        // Unparsable text, such as an empty box or a lone minus sign, leaves Value unchanged.
        if (double.TryParse(((Microsoft.UI.Xaml.Controls.TextBox)sender).Text, out var result))
        {
            if (Value != result)
            {
                Value = result;
            }
        }
    }
}
