/*
 * Loads a PowerShell data-file configuration, or the config block extracted from a module, into a
 * flat dictionary of dotted keys such as "Toolkit.LogPath" holding raw PowerShell value text plus
 * each key's comment. Typed properties read and write that dictionary through shared helpers: the
 * caller's property name is mapped to its dotted key, and values are converted to and from
 * PowerShell literals. Save rebuilds a nested hashtable from the sorted keys, replaces the parsed
 * tree's children with it and writes it out, copying asset images beside it. ConsolidateWith
 * prunes entries that another config already holds with the same value, or does not hold at all.
 */
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text; // Required for UTF-8 encoding
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4;

public partial class AdtConfig : IAdtConfig
{
    /// <summary>
    /// Save writes the file to this path under the target directory.
    /// </summary>
    private static readonly string ConfigRelativePath = Path.Combine("Config", "config.psd1");
    
    /// <summary>
    /// The file stores the copy mode as a string; true marks the value that Toolkit_UseRobocopy
    /// reports as enabled.
    /// </summary>
    private static readonly ImmutableDictionary<string, bool> FileCopyModes = ImmutableDictionary.ToImmutableDictionary(
        new Dictionary<string, bool>
        {
            { "Robocopy", true },
            { "Native", false }
        });

    /// <summary>
    /// Lookup table for mapping different configuration options from and to the PowerShell translations.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> FromPsd1Mapping = ImmutableDictionary.ToImmutableDictionary(
        new Dictionary<string, string>
        {
            { "Assets.Logo", "Assets_Logo" },
            { "Assets.LogoDark", "Assets_LogoDark" },
            { "Assets.Banner", "Assets_Banner" },
            { "Assets.TaskbarIcon", "Assets_TaskBarIcon" },
            { "Toolkit.CachePath", "Toolkit_CachePath" },
            { "Toolkit.CompanyName", "Toolkit_CompanyName" },
            { "Toolkit.CompressLogs", "Toolkit_CompressLogs" },
            { "Toolkit.LogAppend", "Toolkit_LogAppend" },
            { "Toolkit.LogDebugMessage", "Toolkit_LogDebugMessage" },
            { "Toolkit.LogMaxHistory", "Toolkit_LogMaxHistory" },
            { "Toolkit.LogMaxSize", "Toolkit_LogMaxSize" },
            { "Toolkit.LogPath", "Toolkit_LogPath" },
            { "Toolkit.LogPathNoAdminRights", "Toolkit_LogPathNoAdminRights" },
            { "Toolkit.LogStyle", "Toolkit_LogStyle" },
            { "Toolkit.LogWriteToHost", "Toolkit_LogWriteToHost" },
            { "Toolkit.RegPath", "Toolkit_RegPath" },
            { "Toolkit.RegPathNoAdminRights", "Toolkit_RegPathNoAdminRights" },
            { "Toolkit.RequireAdmin", "Toolkit_RequireAdmin" },
            { "Toolkit.TempPath", "Toolkit_TempPath" },
            { "Toolkit.TempPathNoAdminRights", "Toolkit_TempPathNoAdminRights" },
            { "Toolkit.FileCopyMode", "Toolkit_UseRobocopy" },
            { "Toolkit.OobeDetection", "Toolkit_OobeDetection" },
            { "Toolkit.SessionDetection", "Toolkit_SessionDetection" },
            { "Toolkit.LogHostOutputToStdStreams", "Toolkit_LogHostOutputToStdStreams" },
            { "MSI.InstallParams", "MSI_InstallParams" },
            { "MSI.LoggingOptions", "MSI_LoggingOptions" },
            { "MSI.LogPath", "MSI_LogPath" },
            { "MSI.LogPathNoAdminRights", "MSI_LogPathNoAdminRights" },
            { "MSI.MutexWaitTime", "MSI_MutexWaitTime" },
            { "MSI.SilentParams", "MSI_SilentParams" },
            { "MSI.UninstallParams", "MSI_UninstallParams" },
            { "UI.BalloonNotifications", "ShowBalloonNotifications" },
            { "UI.DeferExitCode", "InstallationDefer_ExitCode" },
            { "UI.DefaultPromptPersistInterval", "InstallationPrompt_PersistInterval" },
            { "UI.PromptToSaveTimeout", "InstallationPromptToSave_Timeout" },
            { "UI.RestartPromptPersistInterval", "InstallationRestartPrompt_PersistInterval" },
            { "UI.DefaultExitCode", "InstallationUI_ExitCode" },
            { "UI.LanguageOverride", "InstallationUI_LanguageOverride" },
            { "UI.DefaultTimeout", "InstallationUI_Timeout" },
            { "UI.DynamicProcessEvaluation", "InstallationWelcomePrompt_DynamicRunningProcessEvaluation" },
            { "UI.DynamicProcessEvaluationInterval", "InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval" },
            { "UI.DialogStyle", "UI_DialogStyle" },
            { "UI.FluentAccentColor", "UI_FluentAccentColor" },
            { "UI.FluentAccentColorDark", "UI_FluentAccentColorDark" },
            { "UI.BalloonTitle", "UI_BalloonTitle" }
        });

    /// <summary>
    /// Reverse lookup from property name to dotted key. It is used by every getter and setter,
    /// because CallerMemberName supplies the property name. Building it throws if two dotted keys
    /// ever map to the same property name.
    /// </summary>
    private static readonly Dictionary<string, string> ToPsd1Mapping =
        FromPsd1Mapping.ToDictionary(entry => entry.Value, entry => entry.Key);
    
    /// <summary>
    /// Parses source text into a fragment tree; the constructor reads the first child of that tree
    /// as the root table.
    /// </summary>
    private readonly Ps1FileFragmentBuilder _ps1FileFragmentBuilder;
    /// <summary>
    /// Directory of the source file; relative asset paths are resolved against it.
    /// </summary>
    private readonly string _baseConfigPath;
    /// <summary>
    /// Keyed by dotted path, for example "MSI.LogPath". Each value is the raw PowerShell text, such
    /// as "'x'", "$true" or "5". Only keys present here are written by Save.
    /// </summary>
    private readonly Dictionary<string, AdtConfigEntry> _valuesByName;
    /// <summary>
    /// Parsed root table. Save clears its children and refills them, so the in-memory tree matches
    /// the written file.
    /// </summary>
    private readonly HashTable _root;

    public AdtConfig(string sourcePath)
    {
        _ps1FileFragmentBuilder = new Ps1FileFragmentBuilder();
        _baseConfigPath = Path.GetDirectoryName(sourcePath);
        _valuesByName = [];
        
        // A missing file gives an empty root table and no values, so every getter returns its
        // default.
        if (!File.Exists(sourcePath))
        {
            _root = new HashTable(level: 1);
            return;
        }

        var configSource = ReadConfigFromSource(sourcePath);

        // Content can be empty when a module file has no matching config block.
        if (configSource.IsEmpty())
        {
            _root = new HashTable(level: 1);
            return;
        }

        var rootFragment = _ps1FileFragmentBuilder.Build(configSource);

        // Only a hashtable as the first top-level fragment is used; anything else falls back to an
        // empty table and no values are read.
        _root = rootFragment.Children.Count > 0 && rootFragment.Children[0] is HashTable root
            ? root
            : new HashTable(level: 1);

        // An empty parent name makes the top-level keys undotted, for example "Toolkit".
        ReadSection(_root, string.Empty);
    }
    
    public string LatestVersion => "4.1.8";

    public string? Assets_Logo
    {
        // Returns the stored path made absolute against the config directory, while the setter
        // stores the text as given.
        get => GetAssetValue();
        set => SetStringValue(value);
    }

    public string? Assets_LogoDark
    {
        get => GetAssetValue();
        set => SetStringValue(value);
    }

    public string? Assets_Banner
    {
        get => GetAssetValue();
        set => SetStringValue(value);
    }

    public string? Assets_TaskBarIcon
    {
        get => GetAssetValue();
        set => SetStringValue(value);
    }

    public string? Toolkit_CachePath
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public bool Toolkit_CompressLogs
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public string? Toolkit_CompanyName
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public bool Toolkit_LogAppend
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public bool Toolkit_LogDebugMessage
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public int Toolkit_LogMaxHistory
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public int Toolkit_LogMaxSize
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public string? Toolkit_LogPath
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? Toolkit_LogPathNoAdminRights
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? Toolkit_LogStyle
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public bool Toolkit_LogWriteToHost
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public string? Toolkit_RegPath
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? Toolkit_RegPathNoAdminRights
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public bool Toolkit_RequireAdmin
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public string? Toolkit_TempPath
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? Toolkit_TempPathNoAdminRights
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    /// <summary>
    /// True only when the stored string is exactly "Robocopy"; a missing value, "Native" or any
    /// other text reads as false.
    /// </summary>
    public bool Toolkit_UseRobocopy
    {
        get =>
            GetStringValue() is { } value &&
            FileCopyModes.TryGetValue(value, out var isRobocopy) &&
            isRobocopy;
        set
        {
            // Both bool values have a key in FileCopyModes, so the setter stores either 'Robocopy'
            // or 'Native', quoted through SetStringValue.
            var key = FileCopyModes.FirstOrDefault(x => x.Value == value).Key;
            if (key.IsNotEmpty())
            {
                SetStringValue(key);
            }
        }
    }

    public bool Toolkit_OobeDetection
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public bool Toolkit_SessionDetection
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public bool Toolkit_LogHostOutputToStdStreams
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public string? MSI_InstallParams
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? MSI_LoggingOptions
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? MSI_LogPath
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? MSI_LogPathNoAdminRights
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public int MSI_MutexWaitTime
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public string? MSI_SilentParams
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? MSI_UninstallParams
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public bool ShowBalloonNotifications
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public int InstallationDefer_ExitCode
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public int InstallationPrompt_PersistInterval
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public int InstallationPromptToSave_Timeout
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public int InstallationRestartPrompt_PersistInterval
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public int InstallationUI_ExitCode
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public string? InstallationUI_LanguageOverride
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public int InstallationUI_Timeout
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation
    {
        get => GetBoolValue();
        set => SetBoolValue(value);
    }

    public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval
    {
        get => GetIntValue();
        set => SetIntValue(value);
    }

    public string? UI_DialogStyle
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    public string? UI_FluentAccentColor
    {
        get => GetStringValue();
        // Stored without quotes, so the text is written into the file verbatim as a PowerShell
        // expression.
        set => SetStringValueWithoutQuotes(value);
    }

    public string? UI_FluentAccentColorDark
    {
        get => GetStringValue();
        set => SetStringValueWithoutQuotes(value);
    }

    public string? UI_BalloonTitle
    {
        get => GetStringValue();
        set => SetStringValue(value);
    }

    /// <summary>
    /// Takes a property name such as "MSI_LogPath", not a dotted key. Unknown names return false
    /// instead of throwing.
    /// </summary>
    public bool IsToolkitOptionPresent(string option)
    {
        if (!ToPsd1Mapping.TryGetValue(option, out var mappedKey))
        {
            return false;
        }        
        
        return _valuesByName.ContainsKey(mappedKey);
    }

    public bool IsToolkit_MSIOptionsEnabled(string option) => IsToolkitOptionPresent(option);

    public bool IsToolkit_OptionsEnabled(string option) => IsToolkitOptionPresent(option);

    public bool IsToolkit_Toast_OptionsEnabled(string option) => IsToolkitOptionPresent(option);

    public bool IsToolkit_UIOptionsEnabled(string option) => IsToolkitOptionPresent(option);

    /// <summary>
    /// Removing a key means Save no longer writes it. Unknown names are ignored.
    /// </summary>
    public void RemoveConfigOption(string option)
    {
        if (!ToPsd1Mapping.TryGetValue(option, out var mappedKey))
        {
            return;
        }        
        
        _valuesByName.Remove(mappedKey);
    }

    /// <summary>
    /// Saving as a template keeps the relative asset paths that SaveAssets set. Otherwise the
    /// earlier values are written back, and because the asset getters return resolved paths, the
    /// restored values are absolute paths rather than the original text.
    /// </summary>
    public void Save(string targetDirPath, bool saveAsTemplate)
    {
        // Backup the current paths so that we can restore them for the in-memory representation later  
        var previousAssetsLogo = Assets_Logo;
        var previousAssetsLogoDark = Assets_LogoDark;
        var previousAssetsBanner = Assets_Banner;
        var previousAssetsTaskbarIcon = Assets_TaskBarIcon;
        
        SaveAssets(targetDirPath);
        
        // HashTable building
        Dictionary<string, HashTable> subSections = new Dictionary<string, HashTable>();
        // New tree built from scratch: children start with "@{" and a newline, so a count above
        // two means an entry is already present.
        var configHashTable = new HashTable(level: _root.Depth);
        configHashTable.Children.Add(new TextFragment("@{"));
        configHashTable.Children.Add(TextFragment.NewLine);

        // Sorting by key keeps each section's keys together, so every sub-table is created once
        // and then reused. Example: "Toolkit.LogPath" creates the "Toolkit" sub-table at i=0, then
        // at i=1 writes "LogPath = 'x'" into it, indented at that sub-table's depth.
        foreach (var entry in _valuesByName.OrderBy(entry => entry.Key))
        {
            var keyParts = entry.Key.Split(".");
            var adtConfigEntry =  entry.Value;

            var currentMap = configHashTable;
            for (var i = 0; i < keyParts.Length; i++)
            {
                if (i == keyParts.Length - 1)
                {
                    // A sub-table also begins with two children (its "key = @{" line and a
                    // newline), so the same count check applies there.
                    if (currentMap.Children.Count > 2) // Only add blank line when it is not the first line in the map  
                    {
                        currentMap.Children.Add(TextFragment.NewLine);
                    }
                    if (adtConfigEntry.Comment.IsNotEmpty())
                    {
                        var commentFragment = new CommentFragment(CreateText(adtConfigEntry.Comment, currentMap.Depth));
                        currentMap.Children.Add(commentFragment);
                        currentMap.Children.Add(TextFragment.NewLine);
                    }
                    currentMap.Children.Add(CreateTextLineFromKeyValuePair(keyParts[i], adtConfigEntry.Value, currentMap.Depth));
                    currentMap.Children.Add(TextFragment.NewLine);
                    continue;
                }
                
                // There is an additional branch below
                var joinedKeyPart = string.Join(".", keyParts.Take(i + 1));
                // Sub-tables are cached by their full dotted prefix, so the same short name under
                // different parents, such as "A.X" and "B.X", stays separate.
                if (!subSections.TryGetValue(joinedKeyPart, out var subSection))
                {
                    // First time encountering this element, create a new section for it

                    subSection = new HashTable(level: currentMap.Depth + 1);
                    // The opening line is indented at the parent's depth, while the sub-table's
                    // own entries use its deeper depth.
                    subSection.Children.Add(CreateTextLineFromKeyValuePair(keyParts[i], "@{", currentMap.Depth));
                    subSection.Children.Add(TextFragment.NewLine);
                    subSections[joinedKeyPart] = subSection;
                    
                    if (currentMap.Children.OfType<HashTable>().Any())
                    {
                        // There are other maps in this level, so we need to add a new line to separate them
                        currentMap.Children.Add(TextFragment.NewLine);
                    }
                    currentMap.Children.Add(subSection);
                    
                    currentMap.Children.Add(TextFragment.NewLine);
                }
                currentMap = subSection;
            }
        }
        
        // Add closing brace to all sub sections, one level less indented than their content
        foreach (var map in subSections.Values)
        {
            // Closing braces are added only after every entry is placed, so each one ends up as
            // the last child of its table.
            map.Children.Add(CreateTextLine("}", map.Depth - 1));
        }
        // Close final map
        configHashTable.Children.Add(CreateTextLine("}", depth: 0));

        // The root keeps its own depth and identity; only its content is swapped for the rebuilt
        // one.
        _root.Children.Clear();
        _root.Children.AddRange(configHashTable.Children);

        var targetPath = Path.Combine(targetDirPath, ConfigRelativePath);
        var directoryName = Path.GetDirectoryName(targetPath);
        // CreateDirectory also creates missing parent directories, so a fresh target directory
        // works.
        if (!Directory.Exists(directoryName))
        {
            Directory.CreateDirectory(directoryName!);
        }
        
        File.WriteAllText(targetPath, _root.Text, Encoding.UTF8);

        if (!saveAsTemplate)
        {
            Assets_Logo = previousAssetsLogo;
            Assets_LogoDark = previousAssetsLogoDark;
            Assets_Banner = previousAssetsBanner;
            Assets_TaskBarIcon = previousAssetsTaskbarIcon;
        }
    }

    /// <summary>
    /// Iterates over a copy because entries are removed during the loop. Example: this config has
    /// "Toolkit.LogPath" = 'a' and the other config has the same value, so the key is dropped; a
    /// different value is kept and takes the other comment if it has none of its own. Keys the
    /// other config lacks are dropped too. Asset keys with equal values are kept.
    /// </summary>
    public void ConsolidateWith(AdtConfig config)
    {
        foreach (var (key, thisEntry) in _valuesByName.ToDictionary(entry => entry.Key, entry => entry.Value))
        {
            if (config._valuesByName.TryGetValue(key, out var newEntry))
            {
                // We are overwriting a default value, do not save it and let inherited one handle this
                if (string.Equals(thisEntry.Value, newEntry.Value) && 
                    !"Assets.Logo".Equals(key) && 
                    !"Assets.LogoDark".Equals(key) && 
                    !"Assets.Banner".Equals(key) && 
                    !"Assets.TaskbarIcon".Equals(key))
                {
                    _valuesByName.Remove(key);
                }
                else if (thisEntry.Comment.IsEmpty() && newEntry.Comment.IsNotEmpty())
                {
                    thisEntry.Comment = newEntry.Comment;
                }
            }
            else
            {
                _valuesByName.Remove(key);
            }    
        }
    }

    /// <summary>
    /// The asset getters return resolved full paths, which CopyImage receives as sources. After
    /// copying, the stored references are replaced with fixed paths relative to the Config
    /// directory. The taskbar icon is neither copied nor rewritten here.
    /// </summary>
    protected virtual void SaveAssets(string targetDir)
    {
        IAdtConfig.CopyImage(ResolveAssetFullPath(Assets_Logo), Path.Combine(targetDir, "Assets", "AppIcon.png"));
        IAdtConfig.CopyImage(ResolveAssetFullPath(Assets_LogoDark), Path.Combine(targetDir, "Assets", "AppIconDark.png"));
        IAdtConfig.CopyImage(ResolveAssetFullPath(Assets_Banner), Path.Combine(targetDir, "Assets", "Banner.Classic.png"));
        
        // set asset references to hardcoded paths
        if (Assets_Logo.IsNotEmpty()) Assets_Logo = @"..\Assets\AppIcon.png";
        if (Assets_LogoDark.IsNotEmpty()) Assets_LogoDark = @"..\Assets\AppIconDark.png";
        if (Assets_Banner.IsNotEmpty()) Assets_Banner = @"..\Assets\Banner.Classic.png";
    }

    protected virtual string? ResolveAssetFullPath(string? path)
    {
        // Null or empty paths are returned unchanged, so unset assets stay unset.
        if (path.IsEmpty()) return path;
        
        // Only relative paths are rebased; fully qualified paths are returned as they are. The
        // config writes relative paths with backslashes, read here with the platform's separator.
        return Path.IsPathFullyQualified(path) 
            ? path 
            : Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar), _baseConfigPath);
    }
    
    /// <summary>
    /// A file named PSAppDeployToolkit.psm1 is matched by exact, case-sensitive file name; any
    /// other file is read whole as data-file text.
    /// </summary>
    private static string ReadConfigFromSource(string sourcePath)
    {
        var sourceFileName = Path.GetFileName(sourcePath);
        var fileContent = File.ReadAllText(sourcePath);
        
        // Need to extract the data from a module first
        if ("PSAppDeployToolkit.psm1".Equals(sourceFileName))
        {
            // Captures only the text between the config script block's opening brace and the entry
            // that follows it, named 'Strings'; the brace and the surrounding code are not part of
            // the match.
            var configMatch = Psm1FileConfigMatcher().Match(fileContent);
            fileContent = configMatch.Success 
                ? configMatch.Value
                : string.Empty;
        }
        
        return fileContent.Trim();
    }

    private static TextFragment CreateTextLineFromKeyValuePair(string key, string value, int depth)
    {
        return CreateTextLine($"{key} = {value}", depth);
    }
    
    private static TextFragment CreateTextLine(string text, int depth) => new(CreateText(text, depth));
    /// <summary>
    /// Indentation comes from ScriptUtils for the given depth; comments and key lines share it, so
    /// they line up.
    /// </summary>
    private static string CreateText(string text, int depth) => ScriptUtils.CalculatePadding(depth) + text;
    
    /// <summary>
    /// Splits at the first '=' only, so "LogPath = 'C:\a=b'" gives key "LogPath" and value
    /// "'C:\a=b'". Text with no '=' becomes the key with an empty value.
    /// </summary>
    private static (string Key, string Value) ParseKeyValue(string keyValue)
    {
        var indexOfEquals = keyValue.IndexOf('=');

        if (indexOfEquals < 0)
        {
            return (keyValue.Trim(), string.Empty);
        }
        
        return (
            keyValue[..indexOfEquals].Trim(),
            keyValue[(indexOfEquals + 1)..].Trim());
    }
    
    [GeneratedRegex(@"(?s)(?<=::new\('Config',\s*\[System\.Collections\.Frozen\.FrozenDictionary\]::ToFrozenDictionary\(\[System\.Collections\.Generic\.KeyValuePair\[System\.String,\s*System\.Management\.Automation\.ScriptBlock\]\[\]\]\$\(\s*\[System\.Collections\.Generic\.KeyValuePair\[System\.String,\s*System\.Management\.Automation\.ScriptBlock\]\]::new\(\[System\.String\]::Empty,\s*\{).*?(?=\}\)\s*\)\s*,\s*\$null\)\)\s*\[System\.Collections\.Generic\.KeyValuePair\[System\.String,\s*System\.Collections\.Frozen\.FrozenDictionary\[System\.String,\s*System\.Management\.Automation\.ScriptBlock\]\]\]::new\('Strings',)")]
    private static partial Regex Psm1FileConfigMatcher();

    /// <summary>
    /// Walks the children after the first, holding the most recent key line and comment until a
    /// newline commits them. A nested table takes its name from the last key line seen before it,
    /// and is read recursively with a dotted prefix such as "Toolkit".
    /// </summary>
    private void ReadSection(HashTable section, string sectionParentName)
    {
        // Assignments should be on two lines: a comment e.g. `# Foo` followed by `Bar = 'Baz'`
        var equalSplitText = string.Empty;
        var lastComment = string.Empty;
        for (var i = 1; i < section.Children.Count; i++)
        {
            var fragment = section.Children[i];
            if (fragment is CommentFragment comment)
            {
                lastComment = comment.Text.Trim();
                continue;
            }

            // A newline commits a pending line only if it has a value. A line like "Foo =" stays
            // pending with its comment until a later line replaces it.
            if (fragment is TextFragment && fragment.Text == TextFragment.NewLine.Text && equalSplitText.IsNotEmpty())
            {
                var (keyName, value) = ParseKeyValue(equalSplitText);
                if (value.IsNotEmpty())
                {
                    if (sectionParentName.IsNotEmpty())
                    {
                        keyName = sectionParentName + "." + keyName;
                    }

                    // A later duplicate key overwrites the earlier one, comment included.
                    _valuesByName[keyName] = new AdtConfigEntry(value, lastComment);
                    equalSplitText = string.Empty;
                    lastComment = string.Empty;
                }

                continue;
            }

            if (fragment is HashTable subSection)
            {
                var (subSectionName, _) = ParseKeyValue(equalSplitText);
                if (sectionParentName.IsNotEmpty())
                {
                    subSectionName = sectionParentName + "." + subSectionName;
                }

                ReadSection(subSection, subSectionName);
                equalSplitText = string.Empty;
                lastComment = string.Empty;
                continue;
            }
            
            // No new lines, append current text to build the `key = value` line 
            if (fragment is TextFragment && fragment.Text != TextFragment.NewLine.Text)
            {
                // Only the latest non-newline text is kept, so each fragment replaces the previous
                // one rather than being joined to it.
                equalSplitText = fragment.Text.Trim();
            }
        }
    }
    
    /// <summary>
    /// CallerMemberName passes the calling property's name, for example "Toolkit_LogPath", which
    /// GetValue maps to "Toolkit.LogPath".
    /// </summary>
    private string? GetStringValue([CallerMemberName] string option = null!)
    {
        var result = GetValue(option);

        if (result.IsEmpty())
            return result;

        // "$null", in any casing, reads back as null, so a string set to null round-trips.
        if ("$null".Equals(result, StringComparison.OrdinalIgnoreCase))
            return null;
        
        // Only single quotes are trimmed, so a double-quoted value keeps its quotes.
        // A single-quoted literal loses exactly its outer quotes, and its doubled quotes are undone.
        return result.Length >= 2 && result.StartsWith('\'') && result.EndsWith('\'')
            ? result[1..^1].Replace("''", "'")
            : result.Trim('\'');
    }

    /// <summary>
    /// Example: "It's" is stored as "'It''s'", and null is stored as "$null".
    /// </summary>
    private void SetStringValue(string? value, [CallerMemberName] string option = null!)
    {
        // Single quotes inside the value are doubled so the PowerShell literal stays intact.
        var psValue = value is null ? "$null" : $"'{value.Replace("'", "''")}'";
        SetValue(psValue, option);
    }
    
    private void SetStringValueWithoutQuotes(string? value, [CallerMemberName] string option = null!)
    {
        // Empty input is stored as "$null", so an empty string reads back as null rather than as
        // "".
        var psValue = value is null || string.IsNullOrEmpty(value) 
            ? "$null" 
            : $"{value}";
        SetValue(psValue, option);
    }

    /// <summary>
    /// Missing or non-numeric values, including "$null", read as 0.
    /// </summary>
    private int GetIntValue([CallerMemberName] string option = null!)
    {
        var result = GetValue(option);
        
        if (result.IsEmpty())
            return 0;

        return int.TryParse(result, out var value)
            ? value
            : 0;
    }

    private void SetIntValue(int value, [CallerMemberName] string option = null!)
    {
        SetValue(value.ToString(), option);
    }

    private bool GetBoolValue([CallerMemberName] string option = null!)
    {
        var result = GetValue(option);
        if (result.IsEmpty())
            return false;
        // "$true" becomes "true" and parses as true. Missing values, "$null" and any other text
        // read as false.
        return bool.TryParse(result.TrimStart('$'), out var boolean) && boolean;
    }

    private void SetBoolValue(bool value, [CallerMemberName] string option = null!)
    {
        // bool.ToString gives "True" or "False", which is lowercased and prefixed with "$" to make
        // "$true" or "$false".
        var boolString = value.ToString().ToLower();
        SetValue($"${boolString}", option);
    }

    /// <summary>
    /// Returns null both for names with no mapping and for mapped keys absent from the file.
    /// </summary>
    private string? GetValue(string option)
    {
        if (!ToPsd1Mapping.TryGetValue(option, out var mappedKey))
        {
            return null;
        }
        
        return _valuesByName.TryGetValue(mappedKey, out var entry)
            ? entry.Value
            : null;
    }

    /// <summary>
    /// Names with no mapping are ignored silently. An existing entry is updated in place and keeps
    /// its comment.
    /// </summary>
    private void SetValue(string value, [CallerMemberName] string option = null!)
    {
        if (!ToPsd1Mapping.TryGetValue(option, out var mappedKey))
        {
            return;
        } 

        if (_valuesByName.TryGetValue(mappedKey, out var entry))
        {
            entry.Value = value;
            return;
        }
        
        // New value
        entry = new AdtConfigEntry(value);
        _valuesByName.Add(mappedKey, entry);
    }

    private string? GetAssetValue([CallerMemberName] string option = null!)
    {
        // The property name is passed on explicitly, because otherwise CallerMemberName would
        // supply "GetAssetValue".
        var assetPath = GetStringValue(option);

        return ResolveAssetFullPath(assetPath);
    }

    /// <summary>
    /// Mutable, so SetValue and ConsolidateWith can change an entry in place without re-adding it
    /// to the dictionary.
    /// </summary>
    private class AdtConfigEntry(string value, string? comment = null)
    {
        public string Value { get; set; } = value;

        public string? Comment { get; set; } = comment;
    }
}
