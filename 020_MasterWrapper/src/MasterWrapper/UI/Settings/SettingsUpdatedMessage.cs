using System;
using System.Collections.Generic;
using System.Linq;

namespace MasterWrapper.UI.Settings;

/// <summary>
/// Sent after settings were saved, naming the settings that changed.
/// </summary>
internal class SettingsUpdatedMessage
{
    private readonly HashSet<string> _updated;

    public SettingsUpdatedMessage(MwAppSettings settings, IEnumerable<string> updated)
    {
        Settings = settings;
        _updated = updated.ToHashSet(StringComparer.Ordinal);
    }

    public MwAppSettings Settings { get; }

    public bool IsUpdated(string settingName) => _updated.Contains(settingName);
}
