using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;

namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

/// <summary>
/// Writes the Set-ADTRegistryKey command for a registry value (and Remove-ADTRegistryKey for
/// uninstalling) from the key, value name, type and data entered.
/// </summary>
public partial class SetADTRegistryKeyQuickActionViewModel : ObservableObject, IQuickActionViewModel
{
    [ObservableProperty]
    public partial string Header { get; set; }

    [ObservableProperty]
    public partial string Description { get; set; }

    [ObservableProperty]
    public partial bool IsVisible { get; set; }

    [ObservableProperty]
    public partial string Key { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string Name { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string Value { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string Type { get; set; } = "String";

    [ObservableProperty]
    public partial string Body { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string UninstallBody { get; set; } = string.Empty;

    public SetADTRegistryKeyQuickActionViewModel()
    {
        Header = "Set a registry value";
        Description = "Fill in the key, value name, type and data and the Set-ADTRegistryKey command will be generated.";
        IsVisible = true;
        PropertyChanged += SetADTRegistryKeyQuickActionViewModel_PropertyChanged;
    }

    /// <summary>
    /// The registry value types Set-ADTRegistryKey takes.
    /// </summary>
    public static IReadOnlyList<string> Types { get; } = ["String", "ExpandString", "MultiString", "DWord", "QWord", "Binary"];

    public void Cleanup()
    {
        Key = string.Empty;
        Name = string.Empty;
        Value = string.Empty;
        Type = "String";
    }

    private void SetADTRegistryKeyQuickActionViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(Key) or nameof(Name) or nameof(Value) or nameof(Type))
        {
            WriteBody();
        }
    }

    /// <summary>
    /// Values go into single-quoted PowerShell strings, so single quotes are doubled. Without a key
    /// there is no command.
    /// </summary>
    private void WriteBody()
    {
        if (Key.IsEmpty())
        {
            Body = string.Empty;
            UninstallBody = string.Empty;
            return;
        }

        var builder = new StringBuilder($"Set-ADTRegistryKey -Key '{Quote(Key)}'");
        var uninstallBuilder = new StringBuilder($"Remove-ADTRegistryKey -Key '{Quote(Key)}'");
        if (Name.IsNotEmpty())
        {
            builder.Append($" -Name '{Quote(Name)}' -Value '{Quote(Value)}' -Type {Type}");
            uninstallBuilder.Append($" -Name '{Quote(Name)}'");
        }

        Body = builder.ToString();
        UninstallBody = uninstallBuilder.ToString();
    }

    private static string Quote(string text) => text.Replace("'", "''");
}
