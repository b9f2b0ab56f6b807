/*
 * Holds the data for one installed application as a bindable object, with nested enums that
 * classify its installer type, list state, library match, platform and package signature. The
 * CommunityToolkit source generator turns each private field marked ObservableProperty into a
 * public property named without the underscore and with a capital first letter. That property
 * raises PropertyChanged when set to a different value, which is why the class is partial and
 * derives from ObservableObject. Description attributes attach readable text to enum members.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.AppLibrary;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class InstalledApp : ObservableObject
    {
        /// <summary>
        /// Used through the nullable Type property, so null leaves the installer kind unset. Each
        /// member's Description gives its short label, for example Msix is described as MSIX.
        /// </summary>
        internal enum InstalledAppType
        {
            [Description("EXE")] Exe,
            [Description("MSI")] Msi,
            [Description("MSIX")] Msix
        }

        /// <summary>
        /// Normal is the zero member, so a new instance's State starts as Normal until Added or
        /// Removed is assigned.
        /// </summary>
        internal enum InstalledAppState
        {
            Normal,
            Added,
            Removed
        }

        /// <summary>
        /// Loading is the zero member, so AppLibraryState reads Loading until set to Match or
        /// NoMatch.
        /// </summary>
        internal enum InstalledAppLibraryState
        {
            Loading,
            Match,
            NoMatch
        }

        /// <summary>
        /// Unknown is the zero member and is described as N/A, so an unassigned Platform shows as
        /// N/A rather than a processor name.
        /// </summary>
        internal enum InstalledAppPlatform
        {
            [Description("N/A")]
            Unknown,
            [Description("x86")]
            X86,
            [Description("x64")]
            X64,
            [Description("Arm")]
            Arm,
            [Description("Arm64")]
            Arm64,
            [Description("Neutral")]
            Neutral
        }

        /// <summary>
        /// Kept in a nullable field, so null stays distinct from None, which is the zero member
        /// described as Not signed.
        /// </summary>
        internal enum InstalledAppSignatureKind
        {
            [Description("Not signed")]
            None,
            [Description("Signed with a trusted certificate that is not categorized as Enterprise, Store, or System. For example, an application signed by an ISV for distrubution outside of the Microsoft Store")]
            Developer,
            [Description("Signed using a certificate issued by a root authority that has higher verification requirements than general public authorities")]
            Enterprise,
            [Description("Signed by the Windows Store")]
            Store,
            [Description("Signed by a certificate that's also used to sign the Windows Operating System. These packages can have additional capabilities not granted to normal apps. For example, the built-in Settings app")]
            System
        }

        /// <summary>
        /// Success is the only member described as Trusted, and every other member's text begins
        /// with Invalid. The field is nullable, so null is distinct from Success.
        /// </summary>
        internal enum InstalledAppSignatureState
        {
            [Description("Trusted")]
            Success,
            [Description("Invalid - AppxSignature.p7x file not found")]
            AppxSignatureNotFound,
            [Description("Invalid - trust provider is not recognized on this system")]
            ProviderUnknown,
            [Description("Invalid - trust provider does not support the specified action")]
            ActionUnknown,
            [Description("Invalid - trust provider does not support the form specified for the subject")]
            SubjectFormUnknown,
            [Description("Invalid - subject failed the specified verification action")]
            SubjectNotTrusted,
            [Description("Invalid - file was not signed")]
            FileNotSigned,
            [Description("Invalid - signer's certificate is in the Untrusted Publishers store")]
            SubjectExplicitlyDistrusted,
            [Description("Invalid - file was probably corrupt")]
            SignatureOrFileCorrupt,
            [Description("Invalid - signer's certificate was expired")]
            SubjectCertExpired,
            [Description("Invalid - subject's certificate was revoked")]
            SubjectCertificateRevoked,
            [Description("Invalid - a certification chain processed correctly but terminated in a root certificate that is not trusted by the trust provider")]
            UntrustedRoot
        }

        /// <summary>
        /// For example, _key yields a generated Key property, and _fullKey yields FullKey.
        /// </summary>
        [ObservableProperty]
        private string _key;

        [ObservableProperty]
        private string _fullKey;

        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private string _version;

        [ObservableProperty]
        private string _publisher;

        /// <summary>
        /// Nullable, so a null value is kept apart from any of the three installer kinds.
        /// </summary>
        [ObservableProperty]
        private InstalledAppType? _type;

        [ObservableProperty]
        private DateTime? _installedOn;

        [ObservableProperty]
        private LogoSource _logo;

        [ObservableProperty]
        private string _size;

        [ObservableProperty]
        private string _installSource;

        [ObservableProperty]
        private string _installLocation;

        /// <summary>
        /// A plain bool, so a new instance reports false until set.
        /// </summary>
        [ObservableProperty]
        private bool _isSystemComponent;

        [ObservableProperty]
        private string _installedAs;

        [ObservableProperty]
        private InstalledAppPlatform _platform;

        [ObservableProperty]
        private string _uninstallString;

        [ObservableProperty]
        private string _quietUninstallString;

        [ObservableProperty]
        private string _changeInstallString;

        [ObservableProperty]
        private string _upgradeCode;

        [ObservableProperty]
        private string _psadtV3UninstallCommand;

        [ObservableProperty]
        private string _psadtV4UninstallCommand;

        [ObservableProperty]
        private string _packageFamilyName;

        [ObservableProperty]
        private string _packageFullName;

        [ObservableProperty]
        private InstalledAppSignatureState? _signatureState;

        [ObservableProperty]
        private InstalledAppSignatureKind? _signatureKind;

        [ObservableProperty]
        private InstalledAppState _state;

        [ObservableProperty]
        private InstalledAppLibraryState _appLibraryState;

        /// <summary>
        /// Assigning a new collection raises PropertyChanged for AppLibrary. Adding or removing
        /// items is announced by the collection's own change events instead.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AppLibraryKnowledgeArticle> _appLibrary;
    }
}
