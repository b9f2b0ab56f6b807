/*
 * Page code-behind that loads its XAML content, then takes its view model from ViewModelLocator.
 */
namespace SelraTix.Toolbox.UI.Intune
{
    public partial class IntunePage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public IntunePage()
        {
            this.InitializeComponent();
            ViewModel = ViewModelLocator.IntunePage;
        }

        /// <summary>
        /// Get-only, so it is assigned once, in the constructor.
        /// </summary>
        internal IntunePageViewModel ViewModel { get; }
    }
}
