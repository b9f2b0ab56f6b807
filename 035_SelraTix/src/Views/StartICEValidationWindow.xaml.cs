using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Chooses the validation (.cub) files an ICE validation runs (StartICEValidationViewModel).
    /// </summary>
    public partial class StartICEValidationWindow : MetroWindow
    {
        public StartICEValidationWindow()
        {
            InitializeComponent();
        }
    }
}
