/*
 * Hosts a script editor page in a WebView2 control and keeps the Text dependency property in sync
 * with it in both directions. Init creates the browser environment, loads index.html from the
 * app's Monaco folder, subscribes to page messages and restricts browser settings; it runs on
 * Loaded or through TryCreate. Text changes made on the host side are pushed into the page with
 * editor.setValue, and the whole text is pushed again after each navigation completes. Page
 * messages prefixed "changing:" are written back into Text, and "saving:" messages inject an S
 * keypress into the app's root frame.
 */
using SelraTix.Commons;
using MasterWrapper.UI.Dialogs;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Web;
using Windows.Graphics.Imaging;
using Windows.UI.Core.Preview;
using Windows.UI.Input.Preview.Injection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace MasterWrapper.UI.ScriptEditor;

public class ScriptEditor : WebView2
{
    /// <summary>
    /// Every change to this property runs OnTextChanged, which forwards the new value into the
    /// page.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text",
        typeof(string),
        typeof(ScriptEditor),
        new PropertyMetadata(default(string), OnTextChanged));

    /// <summary>
    /// True only while text that came from the page is being written into Text, so OnTextChanged
    /// can skip sending it straight back to the editor.
    /// </summary>
    private bool _isTextPropertyUpdating;

    public ScriptEditor()
    {
        Loaded += ScriptEditor_Loaded;
        NavigationCompleted += ScriptEditor_NavigationCompleted;
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Builds a throwaway editor and runs Init to test whether WebView2 can start. If anything
    /// throws, it shows WebView2RequiredDialogViewModel through the registered dialog manager.
    /// </summary>
    public static async Task TryCreate()
    {
        try
        {
            var scriptEditor = new ScriptEditor();

            await scriptEditor.Init();
        }
        catch
        {
            await CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IDialogManager>()
                .ShowDialogAsync(new WebView2RequiredDialogViewModel());
        }
    }

    private static async void OnTextChanged(DependencyObject? d, DependencyPropertyChangedEventArgs e)
    {
        var scriptEditor = (ScriptEditor)d;

        // Skips the echo of text that just arrived from the page.
        if (scriptEditor._isTextPropertyUpdating) return;

        // Until Init sets Source there is no page to receive the script; the NavigationCompleted
        // handler sends the text later instead.
        if (scriptEditor.Source is null) return;

        // Escaping keeps the text inside the single-quoted literal; for example, it's becomes
        // it\'s and a newline becomes \n.
        var jsSafeText = HttpUtility.JavaScriptStringEncode(scriptEditor.Text);

        await scriptEditor.ExecuteScriptAsync($"editor.setValue('{jsSafeText}')");
    }

    private async void ScriptEditor_Loaded(object sender, RoutedEventArgs e)
    {
        await Init();
    }

    /// <summary>
    /// Pushes the current Text once the page has loaded, which covers values set before navigation
    /// finished.
    /// </summary>
    private async void ScriptEditor_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        var jsSafeText = HttpUtility.JavaScriptStringEncode(Text);

        await ExecuteScriptAsync($"editor.setValue('{jsSafeText}')");
    }
    private void CoreWebView2_WebMessageReceived(CoreWebView2 sender, CoreWebView2WebMessageReceivedEventArgs args)
    {
        var message = args.TryGetWebMessageAsString();
        
        if (message.IsEmpty()) return;
        
        // Everything after the prefix is the full editor text, so "changing:abc" sets Text to
        // "abc".
        if (message.StartsWith("changing:"))
        {
            message = message["changing:".Length..];
            
            try
            {
                _isTextPropertyUpdating = true;
                
                Text = message;
            }
            finally
            {
                _isTextPropertyUpdating = false;
            }
        }
        else if (message.StartsWith("saving:"))
        {
            // Focus moves to the root frame so the injected key reaches the app's own handlers
            // rather than the web view. Focus then returns to the editor afterwards.
            App.Window.RootFrame.Focus(FocusState.Programmatic);
            
            var inputInjector = InputInjector.TryCreate();
            
            // Only the S key is injected, so any modifier such as Ctrl must already be held down
            // for the app to see a save shortcut.
            var saveKeyInfo = new InjectedInputKeyboardInfo
            {
                VirtualKey = (ushort)Windows.System.VirtualKey.S,
                KeyOptions = InjectedInputKeyOptions.None
            };

            inputInjector.InjectKeyboardInput([saveKeyInfo]);
            
            Focus(FocusState.Programmatic);
        }
    }

    private async Task Init()
    {
        // Source acts as the already-initialised flag, so later Loaded events do not create a
        // second environment.
        if (Source is null)
        {
            // The browser profile data is stored in a folder under the user's roaming %appdata%
            // directory.
            var webView2Environment = await CoreWebView2Environment.CreateWithOptionsAsync(null,
                Environment.ExpandEnvironmentVariables(Path.Combine("%appdata%", "SelraTix")),
                new CoreWebView2EnvironmentOptions());

            await EnsureCoreWebView2Async(webView2Environment);

            Source = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Monaco", "index.html"));

            CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            // Turns off the browser's own context menus, script dialogs, dev tools and accelerator
            // keys.
            CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            CoreWebView2.Settings.AreDevToolsEnabled = false;
            CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
        }
    }

    private void CoreWebView2_PermissionRequested(CoreWebView2 sender, CoreWebView2PermissionRequestedEventArgs args)
    {
        // Only clipboard reads are granted automatically; any other permission request keeps its
        // default state.
        if (args.PermissionKind == CoreWebView2PermissionKind.ClipboardRead)
        {
            args.State = CoreWebView2PermissionState.Allow;
        }
    }
}
