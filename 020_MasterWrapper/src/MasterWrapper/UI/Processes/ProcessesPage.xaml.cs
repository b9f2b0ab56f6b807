using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Processes;

public sealed partial class ProcessesPage : Page
{
    public ProcessesPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.Processes;
        DataContext = ViewModel;
    }

    internal ProcessesViewModel ViewModel { get; }
}
