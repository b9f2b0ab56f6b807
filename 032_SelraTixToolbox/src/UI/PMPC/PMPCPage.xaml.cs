namespace SelraTix.Toolbox.UI.PMPC;

public sealed partial class PMPCPage
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PMPCPage" /> class.
    /// </summary>
    public PMPCPage()
    {
        this.InitializeComponent();
        // The page's x:Bind bindings first evaluate when it loads, so setting this after
        // InitializeComponent is still picked up.
        this.ViewModel = ViewModelLocator.PMPCPage;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    internal PMPCPageViewModel ViewModel
    {
        // Get-only and unnotified: it is assigned once in the constructor, and x:Bind never sees a
        // later replacement.
        get;
    }

    #endregion
}
