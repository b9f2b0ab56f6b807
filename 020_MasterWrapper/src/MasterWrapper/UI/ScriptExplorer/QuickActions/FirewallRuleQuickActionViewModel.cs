/*
 * Builds PowerShell script text that adds and removes Windows Firewall rules for one program, from
 * the choices in a quick-action form. Each change to a rule-related property reaches the
 * PropertyChanged handler, which clears Body and UninstallBody and then regenerates them. The
 * Changing hooks keep at least one option selected in each of the direction, profile and protocol
 * groups. Open shows the form through the dialog manager and restores the defaults when it closes,
 * and Cleanup does the same reset. InstallFile and UninstallFile are derived from Workspace and
 * are re-announced when Workspace changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MasterWrapper.UI.Helpers;
using SelraTix.Commons;
using System.Collections.Generic;
using SelraTix.WinUI.Commons.Dialogs;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

public partial class FirewallRuleQuickActionViewModel : ObservableObject, IQuickActionViewModel
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Holds the generated New-NetFirewallRule lines. It stays null until the first regeneration
    /// and becomes empty whenever Name or FilePath is empty.
    /// </summary>
    [ObservableProperty]
    public partial string Body { get; set; } = null!;

    /// <summary>
    /// Holds the single Remove-NetFirewallRule line that matches Body.
    /// </summary>
    [ObservableProperty]
    public partial string UninstallBody { get; set; } = null!;

    [ObservableProperty]
    public partial string Header { get; set; }

    [ObservableProperty]
    public partial string Description { get; set; }

    [ObservableProperty]
    public partial string Name { get; set; }

    [ObservableProperty]
    public partial string FilePath { get; set; }

    [ObservableProperty]
    public partial bool IsVisible { get; set; }

    [ObservableProperty]
    public partial bool Inbound { get; set; }

    [ObservableProperty]
    public partial bool Outbound { get; set;}

    /// <summary>
    /// Public and Private start false, so a new form targets only the Domain profile.
    /// </summary>
    [ObservableProperty]
    public partial bool Public { get; set; }

    [ObservableProperty]
    public partial bool Private { get; set; }

    [ObservableProperty]
    public partial bool Domain { get; set; }

    [ObservableProperty]
    public partial bool Tcp { get; set; }

    [ObservableProperty]
    public partial bool Udp { get; set; }

    [ObservableProperty]
    public partial string Workspace { get; set; }

    [ObservableProperty]
    public partial bool UsePSES { get; set; }

    /// <summary>
    /// Computed only in the constructor, so a later change to Workspace does not update these
    /// module paths.
    /// </summary>
    [ObservableProperty]
    public partial List<string> AdditionalModules { get; set; }

    public FirewallRuleQuickActionViewModel(IDialogManager dialogManager, string workspace, bool usePSES)
    {
        _dialogManager = dialogManager;
        Header = "Add Windows Firewall rules";
        Description = "Browse for a .exe file or fill in the path manually and NetFirewallRule commands will be generated.";
        IsVisible = true;

        Inbound = true;
        Outbound = true;
        Domain = true;
        Tcp = true;
        Udp = true;

        Workspace = workspace;
        UsePSES = usePSES;
        AdditionalModules = [Path.Combine(Workspace, "PSAppDeployToolkit", "PSAppDeployToolkit.psd1"), Path.Combine(Workspace, "PSAppDeployToolkit.Extensions", "PSAppDeployToolkit.Extensions.psd1")];

        // The handler is attached after the defaults are assigned, so those assignments do not
        // generate a script.
        PropertyChanged += FirewallRuleQuickActionViewModel_PropertyChanged;
    }

    public string InstallFile
    {
        get
        {
            // With no workspace there is no script location, so null is returned instead of a
            // path.
            if (Workspace.IsEmpty())
            {
                return null!;
            }

            // For example, a workspace of C:\ws gives
            // C:\ws\__mw\FirewallRuleQuickActionViewModel-install.ps1.
            return Path.Combine(Workspace, @"__mw\FirewallRuleQuickActionViewModel-install.ps1");
        }
    }

    public string UninstallFile
    {
        get
        {
            if (Workspace.IsEmpty())
            {
                return null!;
            }

            return Path.Combine(Workspace, @"__mw\FirewallRuleQuickActionViewModel-uninstall.ps1");
        }
    }

    public void Cleanup()
    {
        // ResetProperties only triggers a regeneration for values that actually change. The
        // explicit Reset also clears the output when every field already held its default.
        ResetProperties();

        Reset();
    }

    [RelayCommand]
    private async Task BrowseFilePath()
    {
        var result = await _dialogManager.PickFile(".exe");
        if (result is not null)
        {
            //  Only try to set Name when it is empty
            if (Name.IsEmpty())
            {
                Name = Path.GetFileNameWithoutExtension(result.Path);
            }

            // FilePath is assigned after Name, so the regeneration it triggers already sees the
            // new Name.
            FilePath = result.Path;
        }
    }

    private void FirewallRuleQuickActionViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Workspace))
        {
            // These two paths are computed from Workspace, so bindings must be told to re-read
            // them.
            OnPropertyChanged(nameof(InstallFile));
            OnPropertyChanged(nameof(UninstallFile));
        }

        // Body and UninstallBody are not in this list, so writing them inside WriteBody does not
        // recurse.
        if (e.PropertyName == nameof(Tcp)
            || e.PropertyName == nameof(Udp)
            || e.PropertyName == nameof(Inbound)
            || e.PropertyName == nameof(Outbound)
            || e.PropertyName == nameof(Name)
            || e.PropertyName == nameof(FilePath)
            || e.PropertyName == nameof(Domain)
            || e.PropertyName == nameof(Private)
            || e.PropertyName == nameof(Public)
        )
        {
            // Clearing first means the output ends up empty when WriteBody returns early.
            Reset();
            WriteBody();
        }
    }

    private void WriteBody()
    {
        var builder = new StringBuilder();
        var uninstallBuilder = new StringBuilder();

        if (Name.IsEmpty() || FilePath.IsEmpty())
        {
            return;
        }

        // For example, Tcp true and Udp false gives "TCP", while both true gives "Any".
        string protocol = Tcp == true && Udp == true ? "Any" : Tcp == true ? "TCP" : Udp == true ? "UDP" : string.Empty;
        // For example, Domain and Public true with Private false gives "Domain,Public", while all
        // three true gives "Any".
        string profile = Domain == true && Private == true && Public == true ? "Any" : Domain == true && Private == true ? "Domain,Private" : Domain == true && Public == true ? "Domain,Public" : Private == true && Public == true ? "Private,Public" : Public == true ? "Public" : Private == true ? "Private" : Domain == true ? "Domain" : string.Empty;

        if (Inbound == true)
        {
            // FilePath passes through PSADTHelpers.ReplacePathVariables before it is quoted into
            // the command.
            builder.AppendLine($"New-NetFirewallRule -DisplayName \"{Name}\" -Direction Inbound -Protocol {protocol} -Program \"{PSADTHelpers.ReplacePathVariables(FilePath)}\" -Action Allow -Profile \"{profile}\"");
        }

        if (Outbound == true)
        {
            // Both directions share one DisplayName, so the single removal line below deletes both
            // rules.
            builder.AppendLine($"New-NetFirewallRule -DisplayName \"{Name}\" -Direction Outbound -Protocol {protocol} -Program \"{PSADTHelpers.ReplacePathVariables(FilePath)}\" -Action Allow -Profile \"{profile}\"");
        }

        //  Required for Uninstall scripts, as the old firewall rules can clash with the new install.
        uninstallBuilder.AppendLine($"Remove-NetFirewallRule -DisplayName \"{Name}\"");

        Body = builder.ToString();
        UninstallBody = uninstallBuilder.ToString();
    }

    private void Reset()
    {
        Body = string.Empty;
        UninstallBody = string.Empty;
    }

    private void ResetProperties()
    {
        // Clearing Name and FilePath makes the handler empty the output through the early return
        // in WriteBody.
        Name = string.Empty;
        FilePath = string.Empty;

        Inbound = true;
        Outbound = true;
        // Domain is set true before Private and Public are cleared, so their Changing hooks still
        // find a profile selected and do nothing.
        Domain = true;
        Private = false;
        Public = false;
        Tcp = true;
        Udp = true;
    }

    [RelayCommand]
    private async Task Open()
    {
        try
        {
            // The finally block resets the form even if showing the dialog throws.
            await _dialogManager.ShowDialogAsync(this);
        }
        finally
        {
            ResetProperties();

            Reset();
        }
    }

    /// <summary>
    /// Changing hooks run before the new value is stored. If Outbound is off and Inbound is being
    /// switched off, Outbound is turned on first, so turning off the last direction switches on the
    /// other one.
    /// </summary>
    partial void OnInboundChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no traffic options are selected
        if (!Outbound && newValue is false)
        {
            Outbound = true;
        }
    }

    partial void OnOutboundChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no traffic options are selected
        if (!Inbound && newValue is false)
        {
            Inbound = true;
        }
    }

    partial void OnPublicChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no profile options are selected
        if (!Domain && !Private && newValue is false)
        {
            Domain = true;
        }
    }

    partial void OnPrivateChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no profile options are selected
        if (!Public && !Domain && newValue is false)
        {
            Domain = true;
        }
    }

    /// <summary>
    /// Clearing the last profile turns on Private here, while clearing Public or Private as the
    /// last profile turns on Domain.
    /// </summary>
    partial void OnDomainChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no profile options are selected
        if (!Public && !Private && newValue is false)
        {
            Private = true;
        }
    }

    /// <summary>
    /// Clearing TCP while UDP is off turns UDP on, so the protocol can fall back to "UDP" but never
    /// to an empty value through these hooks.
    /// </summary>
    partial void OnTcpChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no protocol options are selected
        if (!Udp && newValue is false)
        {
            Udp = true;
        }
    }

    partial void OnUdpChanging(bool oldValue, bool newValue)
    {
        //  Protect against a state where no protocol options are selected
        if (!Tcp && newValue is false)
        {
            Tcp = true;
        }
    }
}
