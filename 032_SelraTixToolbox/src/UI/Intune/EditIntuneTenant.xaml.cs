/*
 * Code-behind for the tenant-editing user control: the constructor builds the XAML-declared
 * elements, and the view model is never stored here but read back from DataContext on each access,
 * so whoever hosts the control must set DataContext to an IntuneTenantEdit.
 */
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons.Utilities;
using SelraTix.Logging;
using SelraTix.Toolbox;
using Microsoft.Identity.Client;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.Storage.Pickers;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json;
using Windows.ApplicationModel.Contacts;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;
using Window = Microsoft.UI.Xaml.Window;
using WI = Windows.UI;

namespace SelraTix.Toolbox.UI.Intune
{
    public sealed partial class EditIntuneTenant : UserControl
    {
        public EditIntuneTenant()
        {
            InitializeComponent();
        }

        internal IntuneTenantEdit ViewModel
        {
            // The as cast returns null instead of throwing when DataContext is unset or of another
            // type, so callers must null-check.
            get => DataContext as IntuneTenantEdit;
        }
    }
}
