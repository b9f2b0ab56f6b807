// Stand-in for MahApps.Metro's MetroDialogSettings (the package is not served here): the options
// the suite sets on its dialogs; defaults as in MahApps.Metro 2.x.
using System.Threading;

namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public string FirstAuxiliaryButtonText { get; set; }

        public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Negative;

        public MetroDialogColorScheme ColorScheme { get; set; } = MetroDialogColorScheme.Theme;

        public bool AnimateShow { get; set; } = true;

        public bool AnimateHide { get; set; } = true;

        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;
    }
}
