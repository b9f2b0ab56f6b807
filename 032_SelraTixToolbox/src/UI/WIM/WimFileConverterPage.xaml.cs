namespace SelraTix.Toolbox.UI.WIM
{
    /// <summary>
    /// WimFileConverterPage.
    /// </summary>
    public partial class WimFileConverterPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Constructs
        /// </summary>
        public WimFileConverterPage()
        {
            this.InitializeComponent();
            // The view models come from the shared locator, so this page uses those instances
            // instead of creating its own.
            this.WimConvert = SelraTix.Toolbox.UI.ViewModelLocator.WimFileConverterPage.WimConvert;
            this.WimExtract = SelraTix.Toolbox.UI.ViewModelLocator.WimFileConverterPage.WimExtract;
        }

        /// <summary>
        /// Gets the WimConvert view model for access from XAML.
        /// </summary>
        internal global::SelraTix.Toolbox.UI.WIM.WimConvertViewModel WimConvert{
            // Getter-only, so it is assigned once in the constructor, never replaced, and raises
            // no change notification.
            get;
        }

        /// <summary>
        /// Gets the WimExtract view model for access from XAML.
        /// </summary>
        internal global::SelraTix.Toolbox.UI.WIM.WimExtractViewModel WimExtract{
            get;
        }
    }
}
