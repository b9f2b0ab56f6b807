namespace SelraTix.Views
{
    /// <summary>
    /// Window of SelectIconFromMsiViewModel: picks an icon of the package or of a file on disk. It was missing from the code and is written for its caller.
    /// </summary>
    public partial class SelectIconFromMsiWindow
    {
        public SelectIconFromMsiWindow()
        {
            InitializeComponent();
        }
    }
}
