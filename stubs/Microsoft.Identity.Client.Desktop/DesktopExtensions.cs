// Stands in for Microsoft.Identity.Client.Desktop's DesktopExtensions, which NuGet does not serve here. The real
// method lets MSAL sign in through the Windows embedded browser (WebView2 or the WinForms browser); there is no such
// browser here, so the builder is returned unchanged and MSAL signs in through its default, the system browser.
namespace Microsoft.Identity.Client.Desktop
{
    public static class DesktopExtensions
    {
        public static PublicClientApplicationBuilder WithWindowsEmbeddedBrowserSupport(this PublicClientApplicationBuilder builder)
        {
            return builder;
        }
    }
}
