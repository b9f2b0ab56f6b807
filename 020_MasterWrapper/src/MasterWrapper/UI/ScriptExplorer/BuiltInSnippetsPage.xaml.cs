/*
 * Code-behind for the built-in snippets page. Its constructor only loads the XAML markup, so any
 * page behavior lives in the markup or elsewhere.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using SelraTix.WinUI.Commons.Dialogs;
using Windows.System;

namespace MasterWrapper.UI.ScriptExplorer
{
    public sealed partial class BuiltInSnippetsPage : Page
    {
        public BuiltInSnippetsPage()
        {
            // Builds the element tree declared in the page's XAML, and named elements stay null
            // until it runs.
            InitializeComponent();
        }
    }
}
