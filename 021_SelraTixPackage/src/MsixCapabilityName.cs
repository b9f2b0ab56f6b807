/*
 * Lists the MSIX capability names this model offers as static readonly EnumString instances. Each
 * field has a PascalCase C# name, while the string passed to the constructor is the camelCase
 * token used in an MSIX manifest; for example, RunFullTrust carries "runFullTrust". The public
 * constructor also lets code build a capability name that is not listed here.
 */
namespace SelraTix.Package
{
    public class MsixCapabilityName : EnumString
    {
        public MsixCapabilityName(string name) : base(name) { }

        /// <summary>
        /// The string argument, not the field name, is what each instance is built from. Renaming a
        /// field leaves the value unchanged, while editing the string changes it. Entries run in
        /// alphabetical order by field name.
        /// </summary>
        public static readonly MsixCapabilityName AccessoryManager = new("accessoryManager");
        public static readonly MsixCapabilityName AllJoyn = new("allJoyn");
        public static readonly MsixCapabilityName AllowElevation = new("allowElevation");
        public static readonly MsixCapabilityName Appointments = new("appointments");
        public static readonly MsixCapabilityName BackgroundMediaPlayback = new("backgroundMediaPlayback");
        public static readonly MsixCapabilityName BlockedChatMessages = new("blockedChatMessages");
        public static readonly MsixCapabilityName Chat = new("chat");
        public static readonly MsixCapabilityName CodeGeneration = new("codeGeneration");
        public static readonly MsixCapabilityName Contacts = new("contacts");
        public static readonly MsixCapabilityName CustomInstallActions = new("customInstallActions");
        public static readonly MsixCapabilityName DocumentsLibrary = new("documentsLibrary");
        public static readonly MsixCapabilityName EnterpriseAuthentication = new("enterpriseAuthentication");
        public static readonly MsixCapabilityName GazeInput = new("gazeInput");
        public static readonly MsixCapabilityName GlobalMediaControl = new("globalMediaControl");
        public static readonly MsixCapabilityName GraphicsCapture = new("graphicsCapture");
        public static readonly MsixCapabilityName GraphicsCaptureProgrammatic = new("graphicsCaptureProgrammatic");
        public static readonly MsixCapabilityName GraphicsCaptureWithoutBorder = new("graphicsCaptureWithoutBorder");
        /// <summary>
        /// InternetClient and InternetClientServer are separate values, and each must be listed on
        /// its own.
        /// </summary>
        public static readonly MsixCapabilityName InternetClient = new("internetClient");
        public static readonly MsixCapabilityName InternetClientServer = new("internetClientServer");
        public static readonly MsixCapabilityName LowLevelDevices = new("lowLevelDevices");
        public static readonly MsixCapabilityName MusicLibrary = new("musicLibrary");
        /// <summary>
        /// The digit sits inside the name, so only the first letter changes case between field and
        /// value: Objects3D carries "objects3D".
        /// </summary>
        public static readonly MsixCapabilityName Objects3D = new("objects3D");
        public static readonly MsixCapabilityName OfflineMapsManagement = new("offlineMapsManagement");
        public static readonly MsixCapabilityName PhoneCall = new("phoneCall");
        public static readonly MsixCapabilityName PhoneCallHistoryPublic = new("phoneCallHistoryPublic");
        public static readonly MsixCapabilityName PicturesLibrary = new("picturesLibrary");
        public static readonly MsixCapabilityName PrivateNetworkClientServer = new("privateNetworkClientServer");
        public static readonly MsixCapabilityName RecordedCallsFolder = new("recordedCallsFolder");
        public static readonly MsixCapabilityName RemoteSystem = new("remoteSystem");
        public static readonly MsixCapabilityName RemovableStorage = new("removableStorage");
        public static readonly MsixCapabilityName RunFullTrust = new("runFullTrust");
        public static readonly MsixCapabilityName SharedUserCertificates = new("sharedUserCertificates");
        public static readonly MsixCapabilityName SpatialPerception = new("spatialPerception");
        public static readonly MsixCapabilityName SystemManagement = new("systemManagement");
        /// <summary>
        /// Acronyms keep one capital in the field name, so UiAccess carries "uiAccess".
        /// </summary>
        public static readonly MsixCapabilityName UiAccess = new("uiAccess");
        public static readonly MsixCapabilityName UnvirtualizedResources = new("unvirtualizedResources");
        public static readonly MsixCapabilityName UserAccountInformation = new("userAccountInformation");
        public static readonly MsixCapabilityName UserDataTasks = new("userDataTasks");
        public static readonly MsixCapabilityName UserNotificationListener = new("userNotificationListener");
        public static readonly MsixCapabilityName VideosLibrary = new("videosLibrary");
        public static readonly MsixCapabilityName VoipCall = new("voipCall");
    }
}
