namespace SelraTix.UI.Common
{
    /// <summary>
    /// Window of CabBuildOptionsViewModel: cabinet, compression, size and when to build. It was missing from the code and is written for its caller.
    /// </summary>
    public partial class CabBuildOptionsWindow
    {
        public CabBuildOptionsWindow()
        {
            InitializeComponent();
        }
    }
}
