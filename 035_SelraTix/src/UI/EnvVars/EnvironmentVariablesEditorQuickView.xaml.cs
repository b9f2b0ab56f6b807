/*
 * Code-behind for a quick view that has no logic of its own; the constructor only loads its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.Events;
using SelraTix.Extensions;

namespace SelraTix.UI.EnvVars
{
    public partial class EnvironmentVariablesEditorQuickView
    {
        public EnvironmentVariablesEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
