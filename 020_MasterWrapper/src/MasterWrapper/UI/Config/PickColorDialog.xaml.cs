/*
 * Holds the code-behind for a color-picking dialog. Its view model is reached through DataContext,
 * starts from the color passed to its constructor and raises change notifications when that color
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Controls;
using Color = Windows.UI.Color;

namespace MasterWrapper.UI.Config;

public sealed partial class PickColorDialog : UserControl
{
    public PickColorDialog()
    {
        this.InitializeComponent();
    }

    internal PickColorDialogViewModel? ViewModel => DataContext as PickColorDialogViewModel;
}

internal partial class PickColorDialogViewModel(Color color) : ObservableObject
{
    [ObservableProperty]
    private Color _color = color;
}
