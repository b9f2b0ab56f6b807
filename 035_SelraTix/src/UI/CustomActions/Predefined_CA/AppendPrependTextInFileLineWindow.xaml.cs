namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Window of AppendPrependTextInFileViewModel: adds or edits one line of the append/prepend text action.
    /// </summary>
    public partial class AppendPrependTextInFileLineWindow
    {
        public AppendPrependTextInFileLineWindow()
        {
            InitializeComponent();
        }
    }
}
