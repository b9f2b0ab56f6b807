namespace SelraTix.UI.Common
{
    /// <summary>
    /// Window of CabBuildOptionsViewModel: cabinet, compression, size and when to build.
    /// </summary>
    public partial class CabBuildOptionsWindow
    {
        public CabBuildOptionsWindow()
        {
            InitializeComponent();
        }
    }
}
