/*
 * Holds the data for one installed application as an observable view model: its registry key,
 * identity, install and uninstall commands, package names, signature and tracking state, plus the
 * app library's search result and matching articles. Every property except Header is a
 * toolkit-generated observable property, so bindings are notified when a value changes. Header is
 * derived from Name for navigation. The nested enums give each value a Description text label.
 */
using System;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.InstalledApps;

internal partial class InstalledApp : ObservableObject, INavigableViewModel
{
    #region Property (WinUI)

    /// <summary>
    /// Header has no backing field. Bindings refresh it only because setting Name also raises a
    /// change notification for Header.
    /// </summary>
    public string Header => Name;
    #endregion

    #region Properties

    /// <summary>
    /// The toolkit's source generator implements each partial property. It stores the value and
    /// raises PropertyChanging and PropertyChanged only when the new value differs from the old
    /// one.
    /// </summary>
    [ObservableProperty]
    public partial string Key { get; set; }
    [ObservableProperty]
    public partial string FullKey { get; set; }
    /// <summary>
    /// Setting Name raises PropertyChanged for Name and then for Header. Without
    /// NotifyPropertyChangedFor, a bound header would keep showing the old name.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Header))]
    public partial string Name { get; set; }
    [ObservableProperty]
    public partial string Version { get; set; }
    [ObservableProperty]
    public partial string Publisher { get; set; }
    /// <summary>
    /// Type is nullable, so an app can have no type. The key template selector matches only Msi,
    /// Msix and Exe, so it throws for a null Type.
    /// </summary>
    [ObservableProperty]
    public partial InstalledAppType? Type { get; set; }
    [ObservableProperty]
    public partial DateTime? InstalledOn { get; set; }
    [ObservableProperty]
    public partial LogoSource Logo { get; set; }
    [ObservableProperty]
    public partial string Size { get; set; }
    [ObservableProperty]
    public partial string InstallSource { get; set; }
    [ObservableProperty]
    public partial string InstallLocation { get; set; }
    [ObservableProperty]
    public partial bool IsSystemComponent { get; set; }
    [ObservableProperty]
    public partial string InstalledAs { get; set; }
    [ObservableProperty]
    public partial InstalledAppPlatform Platform { get; set; }
    [ObservableProperty]
    public partial string UninstallString { get; set; }
    [ObservableProperty]
    public partial string QuietUninstallString { get; set; }
    [ObservableProperty]
    public partial string ChangeInstallString { get; set; }
    [ObservableProperty]
    public partial string UpgradeCode { get; set; }
    [ObservableProperty]
    public partial string PsadtV3UninstallCommand { get; set; }
    [ObservableProperty]
    public partial string PsadtV4UninstallCommand { get; set; }
    [ObservableProperty]
    public partial string PackageFamilyName { get; set; }
    [ObservableProperty]
    public partial string PackageFullName { get; set; }
    /// <summary>
    /// SignatureState and SignatureKind start as null, meaning no signature information. This
    /// differs from the enum values Success (0) and None (0).
    /// </summary>
    [ObservableProperty]
    public partial InstalledAppSignatureState? SignatureState { get; set; }
    [ObservableProperty]
    public partial InstalledAppSignatureKind? SignatureKind { get; set; }
    /// <summary>
    /// A new instance has State Normal, because Normal is 0.
    /// </summary>
    [ObservableProperty]
    public partial InstalledAppState State { get; set; }
    /// <summary>
    /// Initialized (0) until the app library search has answered for this app.
    /// </summary>
    [ObservableProperty]
    public partial InstalledAppLibraryState AppLibraryState { get; set; }
    /// <summary>
    /// The app library's knowledge articles matching the app, highest version first.
    /// </summary>
    [ObservableProperty]
    public partial System.Collections.ObjectModel.ObservableCollection<InstalledAppLibraryKnowledgeArticle> AppLibrary { get; set; }
    #endregion

    #region Enums

    /// <summary>
    /// The values are explicit, and Unknown is 0, so a Platform that was never set reads as "N/A".
    /// </summary>
    internal enum InstalledAppPlatform
    {
        [Description("N/A")]
        Unknown = 0,
        [Description("x86")]
        X86 = 1,
        [Description("x64")]
        X64 = 2,
        [Description("Arm")]
        Arm = 3,
        [Description("Arm64")]
        Arm64 = 4,
        [Description("Neutral")]
        Neutral = 5,
    }

    /// <summary>
    /// None (0) means "Not signed". The nullable SignatureKind property defaults to null, not to
    /// None.
    /// </summary>
    internal enum InstalledAppSignatureKind
    {
        [Description("Not signed")]
        None = 0,
        [Description("Signed with a trusted certificate that is not categorized as Enterprise, Store, or System. For example, an application signed by an ISV for distribution outside of the Microsoft Store")]
        Developer = 1,
        [Description("Signed using a certificate issued by a root authority that has higher verification requirements than general public authorities")]
        Enterprise = 2,
        [Description("Signed by the Windows Store")]
        Store = 3,
        [Description("Signed by a certificate that's also used to sign the Windows Operating System. These packages can have additional capabilities not granted to normal apps. For example, the built-in Settings app")]
        System = 4,
    }

    /// <summary>
    /// Success (0) is the only trusted value. Each other value's description starts with "Invalid -
    /// " and gives the reason.
    /// </summary>
    internal enum InstalledAppSignatureState
    {
        [Description("Trusted")]
        Success = 0,
        [Description("Invalid - AppxSignature.p7x file not found")]
        AppxSignatureNotFound = 1,
        [Description("Invalid - trust provider is not recognized on this system")]
        ProviderUnknown = 2,
        [Description("Invalid - trust provider does not support the specified action")]
        ActionUnknown = 3,
        [Description("Invalid - trust provider does not support the form specified for the subject")]
        SubjectFormUnknown = 4,
        [Description("Invalid - subject failed the specified verification action")]
        SubjectNotTrusted = 5,
        [Description("Invalid - file was not signed")]
        FileNotSigned = 6,
        [Description("Invalid - signer's certificate is in the Untrusted Publishers store")]
        SubjectExplicitlyDistrusted = 7,
        [Description("Invalid - file was probably corrupt")]
        SignatureOrFileCorrupt = 8,
        [Description("Invalid - signer's certificate was expired")]
        SubjectCertExpired = 9,
        [Description("Invalid - subject's certificate was revoked")]
        SubjectCertificateRevoked = 10,
        [Description("Invalid - a certification chain processed correctly but terminated in a root certificate that is not trusted by the trust provider")]
        UntrustedRoot = 11,
    }

    /// <summary>
    /// After the search answers, Match or NoMatch replaces Initialized.
    /// </summary>
    internal enum InstalledAppLibraryState
    {
        Initialized = 0,
        Match = 1,
        NoMatch = 2,
    }

    internal enum InstalledAppState
    {
        Normal = 0,
        Added = 1,
        Removed = 2,
    }

    /// <summary>
    /// Exe is 0, but the property is nullable, so an unset Type is null rather than Exe.
    /// </summary>
    internal enum InstalledAppType
    {
        [Description("EXE")]
        Exe = 0,
        [Description("MSI")]
        Msi = 1,
        [Description("MSIX")]
        Msix = 2,
    }
    #endregion
}
