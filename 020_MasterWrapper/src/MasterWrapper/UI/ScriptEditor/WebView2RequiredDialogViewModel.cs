namespace MasterWrapper.UI.ScriptEditor;

/// <summary>
/// Tells the user the script editor needs the Microsoft Edge WebView2 runtime, with where to get it.
/// </summary>
internal class WebView2RequiredDialogViewModel
{
    public string Message => "The script editor requires the Microsoft Edge WebView2 Runtime. Install it and open the editor again.";

    public string DownloadUrl => "https://developer.microsoft.com/microsoft-edge/webview2/";
}
