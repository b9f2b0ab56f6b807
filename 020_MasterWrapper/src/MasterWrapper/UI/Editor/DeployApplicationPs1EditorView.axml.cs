/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MasterWrapper.UI.Editor;

/// <summary>
/// Interaction logic for DeployApplicationPs1EditorView.xaml
/// </summary>
public partial class DeployApplicationPs1EditorView : UserControl
{
    public DeployApplicationPs1EditorView()
    {
        InitializeComponent();
    }

}
