// Stand-in for Microsoft.Msix.Utils.AppxPackagingInterop (Microsoft.Msix.Utils, not served here): the interop
// declarations of the Windows AppxPackaging API. Only APPX_COMPRESSION_OPTION is used, with the values of
// appxpackaging.h; the package itself is written by SelraTix.Msix.Builder.MsixPackageWriter.
namespace Microsoft.Msix.Utils
{
    public static class AppxPackagingInterop
    {
        public enum APPX_COMPRESSION_OPTION
        {
            APPX_COMPRESSION_OPTION_NONE = 0,
            APPX_COMPRESSION_OPTION_NORMAL = 1,
            APPX_COMPRESSION_OPTION_MAXIMUM = 2,
            APPX_COMPRESSION_OPTION_FAST = 3
        }
    }
}
