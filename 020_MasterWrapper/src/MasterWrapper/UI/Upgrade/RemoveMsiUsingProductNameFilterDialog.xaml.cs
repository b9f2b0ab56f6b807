using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Edits one filter of a removal by product name; the same view serves the v3 and v4 filters.
/// </summary>
public sealed partial class RemoveMsiUsingProductNameFilterDialog : UserControl
{
    public RemoveMsiUsingProductNameFilterDialog()
    {
        InitializeComponent();
    }
}
