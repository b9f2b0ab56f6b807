namespace SelraTix.Views
{
    /// <summary>
    /// Window of SelectIconFromMsiViewModel: picks an icon of the package or of a file on disk.
    /// </summary>
    public partial class SelectIconFromMsiWindow
    {
        public SelectIconFromMsiWindow()
        {
            InitializeComponent();
        }
    }
}
