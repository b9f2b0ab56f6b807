/*
 * Code-behind for the upload-settings user control: it holds no state of its own, and the typed
 * view model comes from DataContext, which the host must set to an IntuneUploadSettingsViewModel
 * before the bound fields show or save anything.
 */
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons.Utilities;
using SelraTix.Logging;
using SelraTix.Toolbox;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.Storage.Pickers;
using System.Text.Json;
using WinRT.Interop;
using Windows.ApplicationModel.Contacts;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WI = Windows.UI;
using Window = Microsoft.UI.Xaml.Window;
using SelraTix.Toolbox.UI.Intune;

namespace SelraTix.Toolbox.UI.Intune
{
    public partial class EditIntuneUploadSettingsDialog : UserControl
    {
        /// <summary>
        /// The XAML edits the upload settings of the view model set as DataContext; an emptied box
        /// saves the default.
        /// </summary>
        public EditIntuneUploadSettingsDialog()
        {
            // Creates the named XAML elements, so it must run before any code touches them.
            InitializeComponent();
        }

        /// <summary>
        /// Evaluated on every read, so it follows later DataContext changes; yields null for an
        /// unset or mismatched DataContext.
        /// </summary>
        internal IntuneUploadSettingsViewModel ViewModel => DataContext as IntuneUploadSettingsViewModel;
    }
}
