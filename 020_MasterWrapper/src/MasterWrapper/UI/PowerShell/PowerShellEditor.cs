using CommunityToolkit.WinUI;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;

namespace MasterWrapper.UI.PowerShell
{
	/// <summary>
	/// A WebView2-hosted PowerShell editor control with language server integration.
	/// This control provides a code editor with IntelliSense and syntax highlighting
	/// using PowerShell Editor Services (PSES).
	/// </summary>
	/// <remarks>
	/// The control uses Monaco Editor running in a WebView2 instance, with full PowerShell language support
	/// through a locally-hosted PowerShell Editor Services instance.
	/// </remarks>
	internal class PowerShellEditor : WebView2
    {
        /// <summary>
        /// Backing field for a dependency property - the path of the PowerShell script workspace associated with this editor.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register(
                "Workspace",
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnWorkspaceChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - the list of additional PowerShell modules to use
        /// during the LSP (e.g. PSScriptAnalyzer, PSReadLine).
        /// </summary>
        public static readonly DependencyProperty AdditionalModulesProperty =
            DependencyProperty.Register(
                "AdditionalModules",
                typeof(IEnumerable<string>),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnAdditionalModulesChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - the path to the PowerShell script file being edited.
        /// </summary>
        public static readonly DependencyProperty EditedFileProperty =
            DependencyProperty.Register(
                "EditedFile",
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnEditedFileChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - paths to additional PowerShell files that need to be available in the LSP context.
        /// </summary>
        public static readonly DependencyProperty ReferenceFilesProperty =
            DependencyProperty.Register(
                nameof(ReferenceFiles),
                typeof(IEnumerable<string>),
                typeof(PowerShellEditor),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Backing field for a dependency property - JSON content of custom PowerShell snippets to register with the editor.
        /// </summary>
        public static readonly DependencyProperty SnippetsProperty =
            DependencyProperty.Register(
                "Snippets",
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnSnippetsChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - JSON content of custom editor settings.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register(
                nameof(Settings),
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Backing field for a dependency property - identifier used for caching and storage purposes.
        /// </summary>
        public static readonly DependencyProperty StorageIdProperty =
            DependencyProperty.Register(
                "StorageId",
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnStorageIdChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - whether the PowerShell Editor Services should be used or not.
        /// </summary>
        public static readonly DependencyProperty UsePSESProperty =
            DependencyProperty.Register(
                "UsePSES",
                typeof(bool),
                typeof(PowerShellEditor),
                new PropertyMetadata(false,
                    new PropertyChangedCallback(OnUsePSESChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - the text content to display in the editor.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(PowerShellEditor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnTextChanged))
            );

        /// <summary>
        /// Backing field for a dependency property - the command to execute when the save operation is triggered (e.g. Ctrl+S).
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register(
                "SaveCommand",
                typeof(ICommand),
                typeof(PowerShellEditor),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Backing field for a dependency property - whether the minimap feature should be displayed or not.
        /// </summary>
        public static readonly DependencyProperty EnableMinimapProperty =
            DependencyProperty.Register(
                nameof(EnableMinimap),
                typeof(bool),
                typeof(PowerShellEditor),
                new PropertyMetadata(false)
            );

        // Suggest widget dimensions used when the editor is small.
        private const string MinimumSizeConfig = "{\r\n    \"height\": 95\r\n}";

        // Suggest widget dimensions used when the editor has enough space.
        private const string NotDefined = "null";

        // Serializes PSES messages to ensure proper ordering and prevent race conditions
        // during LSP communication with the PowerShell Editor Services process.
        private readonly SyncBackgroundTaskScheduler _psesMessageScheduler;

        // Asynchronous handle to the running PowerShellEditorServices instance, or null if the LSP is unavailable.
        private Task<PowerShellEditorServices> _pses;

        // Reference to the containing ContentDialog for cleanup purposes.
        private ContentDialog _hostedInContentDialog;

        // Reference to the containing Window for cleanup purposes.
        private Window _hostedInWindow;

        // Guard flag to prevent circular updates when Text property is being updated internally.
        private bool _textPropertyUpdating;

        // Flag indicating that a reload has already been requested and is still pending.
        private bool _reloadRequested;

        // Remembers that the LSP was stopped from outside so that subsequent loads do not restart it.
        private bool _psesStoppedFromOutside;

        // Indicates that the snippets file has been registered with the editor's workspace.
        private bool _snippetsRegistered;

        // Indicates that the editor page was fully loaded at least once.
        private bool _navigationCompletedAtLeastOnce;

        // Set once the first didOpen has been forwarded to PSES; until then other
        // document messages are not forwarded.
        private volatile bool _psesFirstDidOpenHandled;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerShellEditor"/> class.
        /// Sets up the initial WebView configuration and starts the asynchronous loading of PowerShell Editor Services.
        /// </summary>
        public PowerShellEditor()
        {
            // Starts the chain as a task that yields null, so the first StartPSES or StopPSES
            // always has a predecessor to continue from. A null result means "no running instance"
            // everywhere in this class.
            _pses = Task.Run(() => (PowerShellEditorServices)null);

            _psesMessageScheduler = new SyncBackgroundTaskScheduler();
            this.Loaded += PowerShellEditor_Loaded;
        }

        /// <summary>
		/// Gets or sets the path of the PowerShell script workspace associated with this editor.
		/// </summary>
        public string Workspace
        {
            get => (string)GetValue(WorkspaceProperty);
            set => SetValue(WorkspaceProperty, value);
        }

        /// <summary>
        /// Gets or sets the list of additional PowerShell modules to use during the LSP
        /// (e.g. PSScriptAnalyzer, PSReadLine).
        /// </summary>
        public IEnumerable<string> AdditionalModules
        {
            get => (IEnumerable<string>)GetValue(AdditionalModulesProperty);
            set => SetValue(AdditionalModulesProperty, value);
        }

        /// <summary>
        /// Gets or sets the path to the PowerShell script file being edited.
        /// </summary>
        public string EditedFile
        {
            get => (string)GetValue(EditedFileProperty);
            set => SetValue(EditedFileProperty, value);
        }

        /// <summary>
        /// Gets or sets the paths to additional PowerShell files that need to be available in the LSP context.
        /// </summary>
        public IEnumerable<string> ReferenceFiles
        {
            get => (IEnumerable<string>)GetValue(ReferenceFilesProperty);
            set => SetValue(ReferenceFilesProperty, value);
        }

        /// <summary>
        /// Gets or sets the JSON content of custom PowerShell snippets to register with the editor.
        /// </summary>
        public string Snippets
        {
            get => (string)GetValue(SnippetsProperty);
            set => SetValue(SnippetsProperty, value);
        }

        /// <summary>
        /// Gets or sets the JSON content of custom editor settings.
        /// </summary>
        public string Settings
        {
            get => (string)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        /// <summary>
        /// Gets or sets the identifier of the editor in order to save its state.
        /// </summary>
        public string StorageId
        {
            get => (string)GetValue(StorageIdProperty);
            set => SetValue(StorageIdProperty, value);
        }

        /// <summary>
        /// Gets or sets the whether the PowerShell Editor Services should be used or not.
        /// </summary>
        public bool UsePSES
        {
            get => (bool)GetValue(UsePSESProperty);
            set => SetValue(UsePSESProperty, value);
        }

        /// <summary>
        /// Gets or sets the text content to display in the editor.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Gets or sets the command to execute when the save operation is triggered (e.g. Ctrl+S).
        /// </summary>
        public ICommand SaveCommand
        {
            get => (ICommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the whether the minimap feature should be displayed or not.
        /// </summary>
        public bool EnableMinimap
        {
            get => (bool)GetValue(EnableMinimapProperty);
            set => SetValue(EnableMinimapProperty, value);
        }

        /// <summary>
        /// Tests whether the WebView2 runtime is available by attempting to ensure the web view is initialized.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <remarks>
        /// If initialization fails, a dialog is shown to inform the user about the WebView2 requirement.
        /// </remarks>
        public async static Task TestForRuntime()
        {
            try
            {
                // A throwaway control is used only to see whether the runtime can be created. Any
                // failure is treated as a missing runtime.
                await DoEnsureCoreWebView2Async(new WebView2());
            }
            catch
            {
                await CommunityToolkit.Mvvm.DependencyInjection
                    .Ioc.Default
                        .GetService<SelraTix.WinUI.Commons.Dialogs.IDialogManager>()
                            .ShowDialogAsync(new ScriptEditor.WebView2RequiredDialogViewModel());
            }
        }

        /// <summary>
        /// Closes the PowerShell editor by unhooking event handlers, stopping PowerShell Editor Services,
        /// and clearing all dependency properties.
        /// </summary>
        /// <remarks>
        /// Call this method when the editor is no longer needed to properly clean up resources
        /// and prevent memory leaks.
        /// </remarks>
        public void Close()
        {
            // Unhook all event handlers to prevent memory leaks
            this.Loaded -= PowerShellEditor_Loaded;

            if (_hostedInContentDialog != null)
                _hostedInContentDialog.Closed -= HostedInContentDialog_Closed;

            if (_hostedInWindow != null)
                _hostedInWindow.Closed -= HostedInWindow_Closed;

            // These handlers were attached in Loaded; CoreWebView2 is null if Loaded has not run or after a close.
            if (this.CoreWebView2 != null)
            {
                this.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                this.CoreWebView2.PermissionRequested -= CoreWebView2_PermissionRequested;
                this.CoreWebView2.WebMessageReceived -= CoreWebView2_WebMessageReceived;
            }

            _navigationCompletedAtLeastOnce = false;

            // The order of shutdown matters: stop accepting new PSES messages
            // first, then stop PSES, and finally wait until PSES has been terminated
            // before proceeding with the deinitialization of other resources.
            _psesMessageScheduler.Stop();
            StopPSES();
            // Blocks the calling thread until every queued start and stop link has finished. The
            // WebView is only torn down once no instance can still raise MessageReceived or
            // Terminated.
            _ = GetPSES().Result;

            // Finally close the editor and clean up property bindings
            base.Close();

            // Clean up
            this.Source = null;
            this.ClearValue(WorkspaceProperty);
            this.ClearValue(AdditionalModulesProperty);
            this.ClearValue(EditedFileProperty);
            this.ClearValue(ReferenceFilesProperty);
            this.ClearValue(SnippetsProperty);
            this.ClearValue(SettingsProperty);
            this.ClearValue(StorageIdProperty);
            this.ClearValue(UsePSESProperty);
            this.ClearValue(TextProperty);
            this.ClearValue(EnableMinimapProperty);
        }

        /// <summary>
		/// Ensures that the WebView2 CoreWebView2 is initialized with the appropriate environment settings.
		/// </summary>
        private async static Task DoEnsureCoreWebView2Async(WebView2 webView)
        {
            // The runtime test and the editor share this user-data folder under %appdata%. Editor
            // state saved by StorageId persists across runs.
            CoreWebView2EnvironmentOptions environmentOptions = new CoreWebView2EnvironmentOptions();
            CoreWebView2Environment environment =
                await CoreWebView2Environment.CreateWithOptionsAsync(null,
                    System.Environment.ExpandEnvironmentVariables(
                        Path.Combine("%appdata%", "SelraTix")
                    ),
                    environmentOptions);
            await webView.EnsureCoreWebView2Async(environment);
        }

        /// <summary>
        /// Handles changes to the <see cref="Workspace"/> dependency property.
        /// </summary>
        private static void OnWorkspaceChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Handles changes to the <see cref="AdditionalModules"/> dependency property.
        /// </summary>
        private static void OnAdditionalModulesChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Handles changes to the <see cref="EditedFile"/> dependency property.
        /// </summary>
        private static void OnEditedFileChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Handles changes to the <see cref="Snippets"/> dependency property.
        /// </summary>
        private async static void OnSnippetsChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = (PowerShellEditor)d;
            // Before the page has registered snippets once (see the "created:" handler), nothing
            // is done here, because that handler reads the current Snippets value itself. An
            // emptied Snippets value leaves the previously registered file in place.
            if (control._snippetsRegistered &&
                control.Workspace.IsNotEmpty() &&
                control.Snippets.IsNotEmpty())
            {
                string filePath = Path.Combine(
                    control.Workspace, ".vscode", "powershell.code-snippets");
                await control.RegisterFile(filePath, control.Snippets, false);
            }
        }

        /// <summary>
        /// Handles changes to the <see cref="StorageId"/> dependency property.
        /// </summary>
        private static void OnStorageIdChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Handles changes to the <see cref="UsePSES"/> dependency property.
        /// </summary>
        private static void OnUsePSESChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            OnReloadSensitiveArgChanged(d);
        }

        /// <summary>
        /// Handles changes to the <see cref="Text"/> dependency property.
        /// </summary>
        private static void OnTextChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var editor = (PowerShellEditor)d;
            // While the change comes from the page itself ("changing:" below), it is not echoed
            // back, which would reset the editor's text and cursor. Before the first navigation,
            // Source is null. The initial text is then delivered by OpenFile after "created:".
            if (!editor._textPropertyUpdating && editor.Source != null)
            {
                // JavaScriptStringEncode escapes quotes, backslashes and line breaks, so the text
                // cannot end the single-quoted literal early.
                string text = HttpUtility.JavaScriptStringEncode(editor.Text);
                _ = editor.DispatcherQueue.EnqueueAsync(
                        () => editor.ExecuteScriptAsync($"editor.setText('{text}')"),
                        DispatcherQueuePriority.Normal
                    );
            }
        }

        /// <summary>
        /// Reloads the editor when a property affecting its configuration changes.
        /// </summary>
        private static void OnReloadSensitiveArgChanged(
            DependencyObject d)
        {
            var control = (PowerShellEditor)d;

            // Coalesces bursts of property changes, such as a binding setting Workspace,
            // EditedFile and UsePSES together, into one Reload. The flag is cleared in
            // NavigationCompleted. Before the first navigation, nothing is reloaded because the
            // first load will read the current values anyway.
            if (control._reloadRequested || !control._navigationCompletedAtLeastOnce)
            {
                // Either a Reload is already pending or the editor has not been loaded
                // yet where the Reload would happen.
                return;
            }

            control._reloadRequested = true;
            control.Reload();
        }

        /// <summary>
		/// Handles the Loaded event by ensuring the WebView is initialized.
		/// </summary>
        private async void PowerShellEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-parented. A non-null Source means setup
            // already ran, so handlers are not attached twice.
            if (this.Source == null)
            {
                await DoEnsureCoreWebView2Async(this);

                this.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                this.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                this.CoreWebView2.Settings.AreDevToolsEnabled = false;
                this.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;

                // This is a single-page application, so we only need to handle NavigationCompleted
                // to trigger the initialization of the editor after the first page load.
                this.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

                this.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
                this.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;

                // Serves the editor's local files under a virtual HTTPS host, so the page loads
                // from disk without a web server. DenyCors keeps these files from being fetched
                // cross-origin by other origins.
                this.CoreWebView2.SetVirtualHostNameToFolderMapping(
                    "ps.monaco.editor",
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        "Editor", "UI"),
                    CoreWebView2HostResourceAccessKind.DenyCors);
                this.Source = new Uri("https://ps.monaco.editor/index.html");

                // Close is tied to the host's Closed event. The PSES process and WebView are
                // released when the dialog or window goes away, without the owner calling Close.
                _hostedInContentDialog = this.FindAncestor<ContentDialog>();
                if (_hostedInContentDialog != null)
                    _hostedInContentDialog.Closed += HostedInContentDialog_Closed;

                _hostedInWindow = this.FindHostWindow();
                if (_hostedInWindow != null)
                    _hostedInWindow.Closed += HostedInWindow_Closed;
            }
        }

        /// <summary>
		/// Handles the Closed event of the hosting ContentDialog.
		/// </summary>
        private void HostedInContentDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            Close();
        }

        /// <summary>
        /// Handles the Closed event of the hosting Window.
        /// </summary>
        private void HostedInWindow_Closed(object sender, WindowEventArgs args)
        {
            Close();
        }

        /// <summary>
        /// Handles the NavigationCompleted event to inject monaco into the webpage.
        /// </summary>
        private void CoreWebView2_NavigationCompleted(CoreWebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            // Hides the page's own scrollbars so only the editor's scrolling is visible.
            this.ExecuteScriptAsync("document.querySelector('body').style.overflow='hidden'");

            _navigationCompletedAtLeastOnce = true;
            // These flags describe one loaded page, so each navigation starts them over. A stale
            // _psesFirstDidOpenHandled would let document messages through before the new page's
            // didOpen.
            _psesFirstDidOpenHandled = false;
            _reloadRequested = false;

            // Reset the flag which guards the editor against registering
            // the secondary poweshell.code-snippets file, so that any new
            // snippets are registered again during subsequent script loads.
            _snippetsRegistered = false;

            // PSES is stopped whenever a load lacks a workspace, an edited file, or has UsePSES
            // off, so no stale instance keeps serving a previous document.
            if (Workspace.IsEmpty() || EditedFile.IsEmpty() || !UsePSES)
            {
                StopPSES();
            }

            // Without a workspace and edited file, editor.create is never called. The page then
            // never sends "created:", and no file, snippets or settings are registered.
            if (Workspace.IsEmpty() || EditedFile.IsEmpty())
            {
                return;
            }

            // Stop followed by Start forces a new instance on every load. A changed Workspace or
            // AdditionalModules is then picked up, because StartPSES alone keeps an existing
            // instance. Once PSES was terminated externally, it stays off for later loads of this
            // control.
            if (UsePSES && !_psesStoppedFromOutside)
            {
                StopPSES();
                StartPSES();
            }

            // Controls 270 pixels tall or shorter get a fixed suggest-widget height of 95. For
            // example, Height 250 yields {"height": 95}, and Height 400 yields null. An unset
            // Height is NaN, which fails the comparison and yields null.
            string minimumSizeConfig = (this.Height <= 270) ? MinimumSizeConfig : NotDefined;
            string escapedWorkspace = HttpUtility.JavaScriptStringEncode(Workspace);
            string escapedStorageId = HttpUtility.JavaScriptStringEncode(StorageId);
            // Lowercased so the value is a valid JavaScript boolean literal, "true" or "false".
            string enableMinimap = this.EnableMinimap.ToString().ToLower();

            var editorOptions = $$"""
                {
                    "workspace": "{{escapedWorkspace}}",
                    "suggestWidgetDimensions": {{minimumSizeConfig}},
                    "storageId": "{{escapedStorageId}}",
                    "enableMinimap": {{enableMinimap}},
                }
                """;
            this.ExecuteScriptAsync($"editor.create({editorOptions})");
        }

        /// <summary>
        /// Handles permission requests from the webpage - only clipboard read access is allowed.
        /// </summary>
        private void CoreWebView2_PermissionRequested(CoreWebView2 sender, CoreWebView2PermissionRequestedEventArgs args)
        {
            // Any other permission keeps WebView2's default state, so the page's clipboard paste
            // works without a prompt.
            if (args.PermissionKind == CoreWebView2PermissionKind.ClipboardRead)
            {
                args.State = CoreWebView2PermissionState.Allow;
            }
        }

        /// <summary>
		/// Handles messages received from the WebView2 web context, such as text changes,
		/// save commands, and language client communication from the Monaco editor.
		/// </summary>
        private void CoreWebView2_WebMessageReceived(CoreWebView2 sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            string message = args.TryGetWebMessageAsString();
            // Non-string messages make TryGetWebMessageAsString throw, and only string messages
            // are expected here.
            if (message.IsEmpty()) return;

            if (message.StartsWith("changing:"))
            {
                // Message provides an updated version of text displayed in the editor
                message = message.Substring("changing:".Length);
                try
                {
                    // The flag suppresses OnTextChanged's push back to the page for this
                    // assignment only. The finally block clears it even if a binding or callback
                    // throws.
                    _textPropertyUpdating = true;
                    Text = message;

                }
                finally
                {
                    _textPropertyUpdating = false;
                }

                return;
            }
            else if (message.StartsWith("saving:"))
            {
                // User has pressed Ctrl+S in the web context to save the Text
                if (SaveCommand != null && SaveCommand.CanExecute(null))
                {
                    this.SaveCommand.Execute(null);
                }

                return;
            }
            else if (message.StartsWith("created:"))
            {
                // Message indicates that the editor has been created on the web side so
                // the reference files are registered first.
                if (this.ReferenceFiles.IsNotEmpty())
                {
                    foreach (var file in this.ReferenceFiles)
                    {
                        _ = this.DispatcherQueue.EnqueueAsync(
                                async () => await RegisterFile(file, true),
                                DispatcherQueuePriority.Normal
                            );
                    }
                }

                // Then the script file is opened in the web context.
                _ = this.DispatcherQueue.EnqueueAsync(
                        OpenFile,
                        DispatcherQueuePriority.Normal
                    );

                if (this.Snippets.IsNotEmpty())
                {
                    _ = this.DispatcherQueue.EnqueueAsync(
                        async () =>
                        {
                            string filePath = Path.Combine(
                                this.Workspace, ".vscode", "powershell.code-snippets");
                            await RegisterFile(filePath, this.Snippets, false);
                            // Set only after registration, so OnSnippetsChanged does not
                            // re-register before the first registration has been sent.
                            _snippetsRegistered = true;
                        },
                        DispatcherQueuePriority.Normal
                    );
                }

                if (this.Settings.IsNotEmpty())
                {
                    _ = this.DispatcherQueue.EnqueueAsync(
                        async () =>
                        {
                            string filePath = Path.Combine(this.Workspace, ".vscode", "settings.json");
                            await RegisterFile(filePath, this.Settings, false);
                        },
                        DispatcherQueuePriority.Normal
                    );
                }

                // Once PSES is available, the language client in the web context is started.
                _ = GetPSES().ContinueWith(task =>
                {
                    if (task.Result != null)
                    {
                        _ = this.DispatcherQueue.EnqueueAsync(
                            () => this.ExecuteScriptAsync("editor.startLanguageClient()"),
                            DispatcherQueuePriority.Normal
                        );
                    }
                });
                return;
            }

            // The message is queued on the serial scheduler so LSP messages reach PSES in the
            // order the page sent them. When no instance is running, GetPSES yields null and the
            // message is discarded.
            _psesMessageScheduler.Schedule(async () =>
            {
                try
                {
                    // PSES must see the first didOpen before any other textDocument message for
                    // the document. Other textDocument messages arriving earlier are dropped, not
                    // queued. Messages without a textDocument method, such as initialize, are
                    // forwarded regardless. The flag is reset on every navigation, so each reload
                    // gates again.
                    if (!_psesFirstDidOpenHandled && message.IsNotEmpty())
                    {
                        if (message.Contains("\"method\":\"textDocument/didOpen\""))
                        {
                            _psesFirstDidOpenHandled = true;
                        }
                        else if (message.Contains("\"method\":\"textDocument/"))
                        {
                            // Other document messages are skipped until
                            // the first didOpen has been forwarded.
                            return;
                        }
                    }
                    (await this.GetPSES().ConfigureAwait(false))?.SendMessage(message);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to send message to PowerShell language client: " + ex.Message, ex);
                }
            });
        }

        /// <summary>
		/// Handles messages received from PowerShell Editor Services (PSES) and posts them to the WebView2 context.
		/// </summary>
        private void PSES_MessageReceived(string message)
        {
            // Messages arrive on a PSES thread and must be posted from the UI thread. After Close,
            // CoreWebView2 may be null and the message is dropped.
            _ = this.DispatcherQueue.EnqueueAsync(
                () => this.CoreWebView2?.PostWebMessageAsString(message),
                DispatcherQueuePriority.Normal);
        }

        /// <summary>
		/// Handles the PS Editor Services process being terminated from outside.
		/// </summary>
        private void PSES_Stopped(bool fromOutside)
        {
            // A stop requested by this control is not reported as fromOutside, so it does not
            // trigger a reload here.
            if (fromOutside)
            {
                StopPSES();

                // The `_psesStoppedFromOutside` flag keeps PSES from being restarted
                // when the editor is reloaded.
                _ = this.DispatcherQueue.EnqueueAsync(
                    () =>
                    {
                        // The flag is set before Reload so the NavigationCompleted that follows
                        // sees it and skips restarting PSES.
                        _psesStoppedFromOutside = true;
                        this.Reload();
                    },
                   DispatcherQueuePriority.Normal);
            }
        }

        /// <summary>
		/// Starts PowerShellEditorServices with the specified configuration.
		/// </summary>
        private void StartPSES()
        {
            // Dependency properties must be read on the UI thread. They are copied into locals
            // here because the continuation below runs on a thread-pool thread. A null
            // AdditionalModules becomes an empty array rather than null.
            string workspace = Workspace;
            string[] additionalModules = AdditionalModules.IsNotEmpty()
                                            ? AdditionalModules.ToArray()
                                            : Array.Empty<string>();
            // _pses is replaced here and read from the message scheduler's thread through GetPSES.
            // The lock keeps a reader from seeing a half-updated chain.
            lock (this)
            {
                // Each start is appended to the existing task chain instead of replacing it.
                // Starts and stops therefore run strictly in the order they were requested. A new
                // instance is created only when the previous link produced null. A StartPSES
                // without a preceding StopPSES keeps the running instance and ignores the current
                // Workspace and AdditionalModules.
                _pses = _pses.ContinueWith(task =>
                {
                    var pses = task.Result;
                    if (pses == null)
                    {
                        try
                        {
                            pses = PowerShellEditorServices.Start(workspace, additionalModules);
                            pses.MessageReceived += PSES_MessageReceived;
                            pses.Terminated += PSES_Stopped;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Failed to start PowerShellEditorServices: "
                                + ex.Message, ex);
                        }
                    }
                    return pses;
                });
            }
        }

        /// <summary>
		/// Stops PowerShellEditorServices and unregisters event handlers.
		/// </summary>
        private void StopPSES()
        {
            lock (this)
            {
                // Always yields null, so a StartPSES queued after this link will create a fresh
                // instance. Handlers are detached before Dispose. This keeps a terminating
                // instance from calling PSES_Stopped and posting messages into an editor that is
                // shutting down.
                _pses = _pses.ContinueWith<PowerShellEditorServices>(task =>
                {
                    var pses = task.Result;
                    if (pses != null)
                    {
                        try
                        {
                            pses.MessageReceived -= PSES_MessageReceived;
                            pses.Terminated -= PSES_Stopped;
                            pses.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Failed to stop PowerShellEditorServices: "
                                + ex.Message, ex);
                        }
                    }
                    return null;
                });
            }
        }

        /// <summary>
		/// Gets the current task for the PowerShellEditorServices instance in a thread-safe manner.
		/// </summary>
        private Task<PowerShellEditorServices> GetPSES()
        {
            lock (this)
            {
                return _pses;
            }
        }

        /// <summary>
		/// Opens the PowerShell editor with the current EditedFile and Text content.
		/// </summary>
        private async Task OpenFile()
        {
            // A null or empty Text opens the file as an empty document, so the page always
            // receives a string.
            if (this.Text.IsNotEmpty())
            {
                string jsonString = ToJsonFile(this.EditedFile, this.Text);
                await this.ExecuteScriptAsync($"editor.open({jsonString})");
            }
            else
            {
                string jsonString = ToJsonFile(this.EditedFile, string.Empty);
                await this.ExecuteScriptAsync($"editor.open({jsonString})");
            }
        }

        /// <summary>
        /// Registers a PowerShell file with the editor's file system.
        /// </summary>
        /// <param name="filePath">The path of the file to register.</param>
        /// <param name="withModel">Whether to create a text model for this file in the editor.</param>
        /// <returns>A task that represents the asynchronous registration operation.</returns>
        private async Task RegisterFile(string filePath, bool withModel)
        {
            // Missing reference files are skipped without error. The file is read fresh on each
            // call, so registrations use the current content.
            if (!File.Exists(filePath)) return;

            await RegisterFile(filePath, File.ReadAllText(filePath), withModel);
        }

        /// <summary>
        /// Registers a PowerShell file with the editor's file system with provided content.
        /// </summary>
        /// <param name="filePath">The path of the file to register.</param>
        /// <param name="content">The content of the file.</param>
        /// <param name="withModel">Whether to create a text model for this file in the editor.</param>
        /// <returns>A task that represents the asynchronous registration operation.</returns>
        private async Task RegisterFile(string filePath, string content, bool withModel)
        {
            string jsonString = ToJsonFile(filePath, content);
            // withModel is lowercased to a JavaScript boolean literal.
            await this.ExecuteScriptAsync($"editor.registerFile({jsonString}, {withModel.ToString().ToLower()})");
        }

        /// <summary>
		/// Creates a JSON object string for file operations with properly escaped paths and content.
		/// </summary>
        private string ToJsonFile(string filePath, string content)
        {
            // Path and content are both escaped. Windows backslashes and quotes in scripts would
            // otherwise break the JSON literal.
            string escapedPath = HttpUtility.JavaScriptStringEncode(filePath);
            string escapedText = HttpUtility.JavaScriptStringEncode(content);

            return $$"""
                {
                    "path": "{{escapedPath}}",
                    "content": "{{escapedText}}"
                }
                """;
        }
    }
}
