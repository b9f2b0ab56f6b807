namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Window of AppendPrependTextInFileViewModel: adds or edits one line of the append/prepend text action. It was missing from the code and is written for its caller.
    /// </summary>
    public partial class AppendPrependTextInFileLineWindow
    {
        public AppendPrependTextInFileLineWindow()
        {
            InitializeComponent();
        }
    }
}
