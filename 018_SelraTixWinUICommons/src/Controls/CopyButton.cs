/*
 * Plays the template's copy-success storyboard each time the button is clicked. The click handler
 * is attached when the template is applied, and a template without that storyboard leaves clicks
 * with no visual effect.
 */
#region Usings
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Commons;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Animation;
#endregion

namespace SelraTix.WinUI.Commons.Controls;

public class CopyButton : Button
{
    public CopyButton()
    {
        DefaultStyleKey = typeof(CopyButton);
    }

    protected override void OnApplyTemplate()
    {
        // Removing the handler before adding it keeps a reapplied template from attaching it
        // twice, which would begin the storyboard twice per click.
        Click -= CopyButton_Click;
        base.OnApplyTemplate();

        Click += CopyButton_Click;
    }

    private void CopyButton_Click(object sender, RoutedEventArgs e)
    {
        if (GetTemplateChild("CopyToClipboardSuccessAnimation") is Storyboard storyboard)
        {
            storyboard.Begin();
        }
    }
}
