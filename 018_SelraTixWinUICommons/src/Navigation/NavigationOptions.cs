/*
 * Holds navigation options; the only one is the ReplaceWhenSamePage flag.
 */
namespace SelraTix.WinUI.Commons.Navigation
{
    public class NavigationOptions
    {
        public bool ReplaceWhenSamePage { get; set; }
    }
}
