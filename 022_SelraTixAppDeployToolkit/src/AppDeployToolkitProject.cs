/*
 * Loads, edits, upgrades and saves a PowerShell App Deployment Toolkit package folder, treating it
 * as a V3 or V4 layout depending on which deployment script file it contains. The private
 * constructor, reached through New or Open, picks the files-and-folders layout, reads the logo,
 * package info and script, then chooses a script parser and config reader by version. For V4 that
 * version comes from the module manifest; for V3 it comes from the script's session variables.
 * Callers edit through DeployApplicationPs1File, Config, PackageInfo and AppLogo, and Save writes
 * everything back to the current or a new folder. Upgrade rewrites the script and config in memory
 * from the default template and flags the project, so the next Save also replaces the toolkit
 * module folder and executable with the template's copies.
 */
using System.Management.Automation.Language;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.AppDeployToolkit.V4;
using SelraTix.AppDeployToolkit.V41;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public partial class AppDeployToolkitProject
{
    /// <summary>
    /// Set once by the constructor through ReadPackageInfo, which always returns an object, so Save
    /// can dereference it with the null-forgiving operator.
    /// </summary>
    private PackageInfo?                 _packageInfo;
    private DeployApplicationPs1File     _deployApplicationPs1File;
    private IAdtFilesAndFolders          _filesAndFolders;
    private IAdtConfig                   _config;
    /// <summary>
    /// V4 whenever the V4 script file exists, because the constructor checks V4 before V3.
    /// </summary>
    private AdtVersion                   _majorVersion;
    /// <summary>
    /// Holds 0.0 (new Version()) when neither the manifest nor the V3 script yields a parseable
    /// version, so version checks fall through to the oldest parser.
    /// </summary>
    private Version                      _version;
    private string?                      _path;
    /// <summary>
    /// True for projects created by New and after Upgrade; a hard Save clears it.
    /// </summary>
    private bool                         _isDraft;
    /// <summary>
    /// Set only by Upgrade; it makes Save refresh the toolkit module folder and executable from the
    /// default template.
    /// </summary>
    private bool                         _isUpgrade;

    private AppDeployToolkitProject(string path, bool draft)
    {
        if (path.IsEmpty())
        {
            throw new ArgumentException("Path is required.");
        }

        var v3FilesAndFolders = new AdtV3FilesAndFolders();
        // A nested AppDeployToolkit/PSAppDeployToolkit folder rejects the folder before any script
        // lookup, with the exception's second argument set to true.
        if (Directory.Exists(System.IO.Path.Combine(path, "AppDeployToolkit", "PSAppDeployToolkit")))
        {
            throw new InvalidADTProjectException(path, true);
        }

        var v4FilesAndFolders = new AdtV4FilesAndFolders();
        // Because V4 is probed first, a folder holding both script files is opened as V4.
        if (File.Exists(System.IO.Path.Combine(path, v4FilesAndFolders.ADTScriptRelativePath)))
        {
            _filesAndFolders = new AdtV4FilesAndFolders();
            _majorVersion    = AdtVersion.V4;
        }
        else if (File.Exists(System.IO.Path.Combine(path, v3FilesAndFolders.ADTScriptRelativePath)))
        {
            _filesAndFolders = new AdtV3FilesAndFolders();
            _majorVersion    = AdtVersion.V3;
        }

        // Neither script file was found, so no layout applies; the exception's second argument is
        // false here.
        if (_filesAndFolders is null)
        {
            throw new InvalidADTProjectException(path, false);
        }

        _isDraft                = draft;
        // The Path property used below reads this field, so it must be assigned before the logo,
        // package info and script are read.
        _path                   = path ?? _filesAndFolders.DefaultToolkitDirectory;

        var logoSource = System.IO.Path.Combine(Path, _filesAndFolders.AppLogoRelativePath);
        // When the logo file is absent AppLogo stays null, and Save then writes no logo.
        AppLogo                 = File.Exists(logoSource) ? new LogoSource(logoSource) : null;

        _packageInfo            = ReadPackageInfo(Path, _filesAndFolders);
        var deployAppScriptText = File.ReadAllText(System.IO.Path.Combine(Path, _filesAndFolders.ADTScriptRelativePath));

        if (_majorVersion == AdtVersion.V4)
        {
            var moduleManifestPath = System.IO.Path.Combine(Path, v4FilesAndFolders.ModuleManifest);
            // A manifest line such as ModuleVersion = '4.1.0' yields 4.1.0 and selects the V41
            // parser; a missing manifest yields 0.0 and selects the V4 parser.
            _version = ReadVersionFromModuleManifest(moduleManifestPath);

            // Both Major >= 4 and Minor >= 2 must hold, so 4.2 and 4.10 map to V42, 4.1 to V41,
            // and 4.0 or 0.0 to V4.
            if (_version is { Major: >= 4, Minor: >= 2 })
            {
                _deployApplicationPs1File = new V42.DeployApplicationPs1File(deployAppScriptText);
            }
            else if (_version is { Major: >= 4, Minor: 1 })
            {
                _deployApplicationPs1File = new V41.DeployApplicationPs1File(deployAppScriptText);
            }
            else
            {
                _deployApplicationPs1File = new V4.DeployApplicationPs1File(deployAppScriptText);
            }

            // Both branches pair the project's own Config/config.psd1 with a second source in
            // AdtMultiSourceConfig; from 4.2 on, that second source is the module's .psm1 file
            // instead of a config.psd1 under PSAppDeployToolkit.
            if (_version is { Major: >= 4, Minor: >= 2 })
            {
                var localConfigFile  = System.IO.Path.Combine(path, "Config", "config.psd1");
                var remoteConfigFile = System.IO.Path.Combine(path, "PSAppDeployToolkit", "PSAppDeployToolkit.psm1");
                _config = new V4.AdtMultiSourceConfig(new V42.AdtConfig(localConfigFile), new V42.AdtConfig(remoteConfigFile));
            }
            else
            {
                var localConfigFile  = System.IO.Path.Combine(path, "Config", "config.psd1");
                var remoteConfigFile = System.IO.Path.Combine(path, "PSAppDeployToolkit","Config", "config.psd1");
                _config = new V4.AdtMultiSourceConfig(new V4.AdtConfig(localConfigFile), new V4.AdtConfig(remoteConfigFile));
            }
        }
        else
        {
            _deployApplicationPs1File = new V3.DeployApplicationPs1File(deployAppScriptText);
            // The V3 config is built from the folder root rather than from a single config file
            // path.
            _config   = new V3.AdtConfig(path);

            // A script version such as "3.10.2" parses directly; a missing or malformed value
            // leaves the version at 0.0.
            if (!Version.TryParse(_deployApplicationPs1File.SessionVariables.DeployAppScriptVersion, out _version))
            {
                _version = new Version();
            }
        }
    }

    public DeployApplicationPs1File DeployApplicationPs1File => _deployApplicationPs1File;
    public IAdtConfig               Config                   => _config;
    public IAdtFilesAndFolders      FilesAndFolders          => _filesAndFolders;
    public AdtVersion               MajorVersion             => _majorVersion;

    public Version Version => _version;

    public string? Path => _path;

    public bool IsDraft => _isDraft;

    public bool IsUpgrade => _isUpgrade;

    /// <summary>
    /// Reflects the detection key shared by the post-install, post-repair and post-uninstall
    /// detection commands.
    /// </summary>
    public string? DetectionKey
    {
        get
        {
            var keys = new List<string?>(3)
            {
                DeployApplicationPs1File.PostInstall.AppDetectionCommand?.DetectionKey,
                DeployApplicationPs1File.PostRepair.AppDetectionCommand?.DetectionKey,
                DeployApplicationPs1File.PostUninstall.AppDetectionCommand?.DetectionKey
            };
            // Returns a key only when all three phases agree on one non-empty value. "A","A","A"
            // gives "A"; "A","A",null gives null because Distinct leaves two entries; all null
            // gives one distinct entry but fails the non-empty check, so null.
            return keys.Distinct().Count() == 1 && keys.All(key => key.IsNotEmpty()) ? keys.First() : null;
        }
        // Writes only to phases that have a detection command, so if any phase lacks one, the
        // getter still returns null after a set.
        set
        {
            if (DeployApplicationPs1File.PostInstall.AppDetectionCommand is not null)
            {
                DeployApplicationPs1File.PostInstall.AppDetectionCommand.DetectionKey = value;
            }

            if (DeployApplicationPs1File.PostRepair.AppDetectionCommand is not null)
            {
                DeployApplicationPs1File.PostRepair.AppDetectionCommand.DetectionKey = value;
            }

            if (DeployApplicationPs1File.PostUninstall.AppDetectionCommand is not null)
            {
                DeployApplicationPs1File.PostUninstall.AppDetectionCommand.DetectionKey = value;
            }
        }
    }

    public PackageInfo?  PackageInfo => _packageInfo;
    public LogoSource?   AppLogo     { get; set; }

    /// <summary>
    /// Opens the template folder as a draft. When the template is the layout's
    /// DefaultToolkitDirectory, Save needs a different newPath, because that folder cannot be
    /// overwritten.
    /// </summary>
    public static AppDeployToolkitProject New(string template) => new(template, true);

    public static AppDeployToolkitProject Open(string path) => new(path, false);

    /// <summary>
    /// Checks in this order: a V3 script together with the nested
    /// AppDeployToolkit/PSAppDeployToolkit folder gives false, a V3 script alone gives true, and
    /// otherwise the result depends on whether the V4 script exists.
    /// </summary>
    public static bool IsValidProject(string path)
    {
        var v3FilesAndFolders = new AdtV3FilesAndFolders();
        if (Directory.Exists(System.IO.Path.Combine(path, "AppDeployToolkit", "PSAppDeployToolkit")) &&
            File.Exists(System.IO.Path.Combine(path, v3FilesAndFolders.ADTScriptRelativePath)))
        {
            //not valid v3
            return false;
        }

        if (File.Exists(System.IO.Path.Combine(path, v3FilesAndFolders.ADTScriptRelativePath)))
        {
            return true;
        }

        var v4FilesAndFolders = new AdtV4FilesAndFolders();
        return File.Exists(System.IO.Path.Combine(path, v4FilesAndFolders.ADTScriptRelativePath));
    }

    /// <summary>
    /// Writes the project to newPath or its current folder. The folder copy runs first, so the
    /// script, config, logo and support files written afterwards overwrite the copied versions.
    /// </summary>
    public void Save(string? newPath = null, AppDeployToolkitSaveOptions options = default)
    {
        var originalPath  = Path;
        // A null or empty newPath saves in place.
        var savePath = newPath.IsNotEmpty() ? newPath : Path;

        // string.Equals here is ordinal and case-sensitive, so only an exact match with the
        // default template folder is refused.
        if (_filesAndFolders.DefaultToolkitDirectory.Equals(savePath))
        {
            throw new ArgumentException("Cannot overwrite default template.");
        }

        // Serializes pending edits into Text; without this, syntax validation and the script write
        // would see stale text.
        DeployApplicationPs1File.Write();

        if (!options.SkipScriptSyntaxValidation)
        {
            // The PowerShell language parser returns any syntax errors in errors; the token list
            // is not used.
            Parser.ParseInput(this.DeployApplicationPs1File.Text ?? string.Empty, out var tokens, out var errors);
            // Syntax is not valid.
            if (errors.IsNotEmpty())
            {
                throw new InvalidPowerShellSyntaxException(errors);
            }
        }

        // The folder is copied only when the target differs from the current folder ignoring case,
        // so saving in place copies nothing.
        if (!string.Equals(originalPath, savePath, StringComparison.OrdinalIgnoreCase))
        {
            DirectoryExtensions.CopyDirectory(originalPath, savePath, overwrite: true);
        }

        // Waits up to 30 seconds for files in the target's module folder to be released, then
        // deletes that folder and replaces it and the deployment executable with the default
        // template's copies.
        if (_isUpgrade)
        {
            var toolkitFolderInTargetPath   = System.IO.Path.Combine(savePath, "PSAppDeployToolkit");
            var toolkitFolderInDefaultPath  = System.IO.Path.Combine(_filesAndFolders.DefaultToolkitDirectory, "PSAppDeployToolkit");

            DirectoryExtensions.WaitForFilesRelease(toolkitFolderInTargetPath, TimeSpan.FromSeconds(30));
            DirectoryExtensions.DeleteDirectory(toolkitFolderInTargetPath);
            DirectoryExtensions.CopyDirectory(toolkitFolderInDefaultPath, toolkitFolderInTargetPath, overwrite: true);
            
            var deployApplicationExe     = System.IO.Path.Combine(savePath, _filesAndFolders.ADTExeRelativePath);
            var defaultDeployApplicationExe = System.IO.Path.Combine(_filesAndFolders.DefaultToolkitDirectory, _filesAndFolders.ADTExeRelativePath);
            File.Copy(defaultDeployApplicationExe, deployApplicationExe, true);
        }
        
        // The script is written after the folder copy so it replaces the copied original.
        WriteScript(System.IO.Path.Combine(savePath, _filesAndFolders.ADTScriptRelativePath), DeployApplicationPs1File.Text);
        Config.Save(savePath, options.SoftSave);

        // Creates the support-files and files directories when the source folder had none, so
        // every saved project contains them.
        var supportFolderFilePath = System.IO.Path.Combine(savePath, _filesAndFolders.SupportFilesDirectoryRelativePath);
        if (!Directory.Exists(supportFolderFilePath))
        {
            Directory.CreateDirectory(supportFolderFilePath);
        }
        var filesFolderFilePath = System.IO.Path.Combine(savePath, _filesAndFolders.FilesDirectoryRelativePath);
        if (!Directory.Exists(filesFolderFilePath))
        {
            Directory.CreateDirectory(filesFolderFilePath);
        }
        
        // Writes the logo source bytes unchanged to the layout's logo path; nothing is written
        // when AppLogo is null.
        CopyImageAndConvertToPng(AppLogo, System.IO.Path.Combine(savePath, _filesAndFolders.AppLogoRelativePath));
        WritePackageInfo(System.IO.Path.Combine(savePath, _filesAndFolders.PackageInfoSupportFileRelativePath), _packageInfo!);

        var detectionScriptFile  = System.IO.Path.Combine(savePath, _filesAndFolders.DetectionScriptSupportFileRelativePath);
        // The first script detection rule's script becomes the detection support file; otherwise
        // that file is deleted. ReadPackageInfo reads the file back on the next open.
        var detectionScriptValue = PackageInfo?.DetectionRules?.OfType<ScriptDetectionRule>().FirstOrDefault()?.DetectionScript;
        if (detectionScriptValue.IsNotEmpty())
        {
            WriteScript(detectionScriptFile, detectionScriptValue);
        }
        else
        {
            DeleteFile(detectionScriptFile);
        }
        // Description and notes files are removed because ReadPackageInfo only falls back to them
        // when no package info file exists, and WritePackageInfo has just written one whenever any
        // value is set.
        DeleteFile(System.IO.Path.Combine(savePath, _filesAndFolders.DescriptionSupportFileRelativePath));
        DeleteFile(System.IO.Path.Combine(savePath, _filesAndFolders.NotesSupportFileRelativePath));

        // In drafts, a visible VS Code folder is marked hidden; an already hidden one is left
        // unchanged.
        if (IsDraft)
        {
            var vsCodeFolder = System.IO.Path.Combine(savePath, this._filesAndFolders.VsCodeDirectoryRelativePath);
            if (Directory.Exists(vsCodeFolder) && new DirectoryInfo(vsCodeFolder) is var directoryInfo &&
                !directoryInfo.Attributes.HasFlag(FileAttributes.Hidden))
            {
                directoryInfo.Attributes |= FileAttributes.Hidden;
            }
        }

        // A soft save leaves the path and flags untouched, so the project still points at its
        // original folder and a later hard save repeats any pending upgrade steps.
        if (!options.SoftSave)
        {
            _path      = savePath;
            _isDraft   = false;
            _isUpgrade = false;
        }
    }

    /// <summary>
    /// Rewrites the project in memory to match the default template's version; nothing reaches disk
    /// until Save, which then also copies the template's toolkit files.
    /// </summary>
    public void Upgrade()
    {
        if (MajorVersion is AdtVersion.V3)
        {
            throw new InvalidOperationException("Upgrade from V3 not supported.");
        }

        // Flushes pending edits into Text before that text is merged with the template.
        DeployApplicationPs1File.Write();

        // The default template is loaded as a separate project only to borrow its script, version,
        // layout and config source.
        var defaultTemplateProject = New(_filesAndFolders.DefaultToolkitDirectory);

        var targetConfigFile  = System.IO.Path.Combine(_path!, "Config", "config.psd1");
        var defaultConfigFile = defaultTemplateProject.Version is { Major: >= 4, Minor: >= 2 }
            ? System.IO.Path.Combine(defaultTemplateProject.Path!, "PSAppDeployToolkit", "PSAppDeployToolkit.psm1")
            : System.IO.Path.Combine(defaultTemplateProject.Path!, "PSAppDeployToolkit", "Config", "config.psd1");
        // The new config keeps the project's own config.psd1 and takes its second source from the
        // template, chosen by the template's version rather than the project's.
        var targetConfig      = defaultTemplateProject.Version is { Major: >= 4, Minor: >= 2 }
            ? new V4.AdtMultiSourceConfig(new V42.AdtConfig(targetConfigFile), new V42.AdtConfig(defaultConfigFile))
            : new V4.AdtMultiSourceConfig(new V4.AdtConfig(targetConfigFile), new V4.AdtConfig(defaultConfigFile));
        
        var targetScript  = DeployApplicationPs1File.Text;
        var defaultScript = defaultTemplateProject.DeployApplicationPs1File.Text;

        // Replaces the leading <# #> help block and everything from "## MARK: Initialization" to
        // the end of the file with the template's text; each section is kept when either script
        // lacks it.
        targetScript = UpgradeWithRegexReplace(defaultScript!, targetScript!, AdtPs1FileMainCommentMatcher());
        targetScript = UpgradeWithRegexReplace(defaultScript!, targetScript!, AdtPs1FileInitializationMatcher());
        targetScript = targetScript.Replace(
            "[ValidateSet('Interactive', 'Silent', 'NonInteractive')]", 
            "[ValidateSet('Auto', 'Interactive', 'Silent', 'NonInteractive')]");
        targetScript = targetScript.Replace("$AllowRebootPassThru", "$SuppressRebootPassThru");

        // Parsed with the V41 parser regardless of the template version, which the
        // V41.AdtSessionVariables cast below relies on.
        var upgradedScript = new V41.DeployApplicationPs1File(targetScript);
        var session  = (V41.AdtSessionVariables)upgradedScript.SessionVariables;
        session.DeployAppScriptVersion = defaultTemplateProject.Version!.ToString();
        
        // Version still holds the pre-upgrade value because the fields are reassigned only at the
        // end. A 4.0.x project runs this migration; a 4.1 project skips it.
        if (Version!.Minor < 1)
        {
            //// Removing defaults
            upgradedScript.SessionVariables.SuppressRebootPassThru = !upgradedScript.SessionVariables.SuppressRebootPassThru;
            // Moves the install welcome command's process list into the session variable and
            // points all three welcome commands at $adtSession.AppProcessesToClose.
            if(upgradedScript.PreInstall.ShowInstallWelcomeCommand is not null && upgradedScript.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose.IsNotEmpty())
            {
                session.AppProcessesToCloseAsString = upgradedScript.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose;
                upgradedScript.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose    = "$adtSession.AppProcessesToClose";
                upgradedScript.PreUninstall.ShowInstallWelcomeCommand?.ProcessesToClose  = "$adtSession.AppProcessesToClose";
                upgradedScript.PreRepair.ShowInstallWelcomeCommand?.ProcessesToClose     = "$adtSession.AppProcessesToClose";
            }

            // For each welcome command, -NoMinimizeWindows is dropped if present; otherwise
            // -MinimizeWindows is added with an empty value, which keeps the old window behaviour
            // under the inverted switch.
            if (upgradedScript.PreInstall.ShowInstallWelcomeCommand is PsCommand installCmd)
            {
                if (installCmd.HasArgument("-NoMinimizeWindows"))
                {
                    installCmd.RemoveCommandArgument("-NoMinimizeWindows");
                }
                else
                {
                    installCmd.AddCommandArgument("-MinimizeWindows", "");
                }
            }
            if (upgradedScript.PreUninstall.ShowInstallWelcomeCommand is PsCommand uninstallCmd)
            {
                if (uninstallCmd.HasArgument("-NoMinimizeWindows"))
                {
                    uninstallCmd.RemoveCommandArgument("-NoMinimizeWindows");
                }
                else
                {
                    uninstallCmd.AddCommandArgument("-MinimizeWindows", "");
                }
            }
            if (upgradedScript.PreRepair.ShowInstallWelcomeCommand is PsCommand repairCmd)
            {
                if (repairCmd.HasArgument("-NoMinimizeWindows"))
                {
                    repairCmd.RemoveCommandArgument("-NoMinimizeWindows");
                }
                else
                {
                    repairCmd.AddCommandArgument("-MinimizeWindows", "");
                }
            }

            // Options present in the old V4 config move into session variables, with the two
            // detection flags inverted, and are then removed from the new config whether or not
            // they were present.
            var iAdtConfig = (V4.IAdtConfig)this._config;
            //// Migrating Config
            if (iAdtConfig.IsToolkitOptionPresent("Toolkit_RequireAdmin"))
            {
                session.RequireAdmin = iAdtConfig.Toolkit_RequireAdmin;
            }
            if (iAdtConfig.IsToolkitOptionPresent("Toolkit_OobeDetection"))
            {
                session.NoOobeDetection = !iAdtConfig.Toolkit_OobeDetection;
            }
            if (iAdtConfig.IsToolkitOptionPresent("Toolkit_SessionDetection"))
            {
                session.NoSessionDetection = !iAdtConfig.Toolkit_SessionDetection;
            }
            targetConfig.RemoveConfigOption("Toolkit_RequireAdmin");
            targetConfig.RemoveConfigOption("Toolkit_OobeDetection");
            targetConfig.RemoveConfigOption("Toolkit_SessionDetection");
        }

        // Serializes the edited session variables and commands back into the upgraded script's
        // text.
        upgradedScript.Write();

        // Adopts the template's version, layout and config. Setting both flags makes the next Save
        // replace the toolkit files and skip nothing.
        this._majorVersion              = defaultTemplateProject.MajorVersion;
        this._version                   = defaultTemplateProject.Version;
        this._filesAndFolders           = defaultTemplateProject.FilesAndFolders;
        this._config                    = targetConfig;
        this._deployApplicationPs1File  = upgradedScript;
        this._isDraft                   = true;
        this._isUpgrade                 = true;
    }
    
    /// <summary>
    /// Replaces the first match in target with the first match in source, at the same index.
    /// Example: target "&lt;# old #&gt;\ncode" with source "&lt;# new #&gt;" becomes "&lt;# new
    /// #&gt;\ncode". If either text does not match, target is returned unchanged.
    /// </summary>
    private static string UpgradeWithRegexReplace(string source, string target, Regex regex)
    {
        var sourceMatch = regex.Match(source);
        var targetMatch = regex.Match(target);
        if (sourceMatch.Success && targetMatch.Success)
        {
            target = target.Remove(targetMatch.Index, targetMatch.Length);
            target = target.Insert(targetMatch.Index, sourceMatch.Value);
        }

        return target;
    }

    /// <summary>
    /// Finds the function {actionName}-ADTDeployment and splits its body at the install-phase
    /// assignments into three script blocks: Pre-, main and Post-. If no such function is found,
    /// content is returned unchanged.
    /// </summary>
    private static string UpgradeInstallActions(string content, string actionName)
    {
        // Balancing groups match nested braces: (?<Depth>) pushes on each {, (?<-Depth>) pops on
        // each }, and (?(Depth)(?!)) fails while any brace remains open.
        var match = Regex.Match(content, $@"function\s+{actionName}-ADTDeployment\s*\{{(?<Body>(?>[^{{}}]|\{{(?<Depth>)|\}}(?<-Depth>))*(?(Depth)(?!)))\}}");
        if (!match.Success)
        {
            return content;
        }

        var preInstallBuilder  = new StringBuilder();
        var installBuilder     = new StringBuilder();
        var postInstallBuilder = new StringBuilder();
        StringBuilder? currentBuilder = null;

        foreach (var line in match.Groups["Body"].Value.AsSpan().EnumerateLines())
        {
            var span = line.Trim();

            // Phase marker comments are dropped rather than copied into any block.
            if (ScriptUtils.IsInstallPhaseMarkerComment(span))
            {
                continue;
            }

            if (UpgradePreInstallPhaseMatcher().IsMatch(span))
            {
                currentBuilder = preInstallBuilder;
            }
            else if (UpgradeMainInstallPhaseMatcher().IsMatch(span))
            {
                currentBuilder = installBuilder;
            }
            else if (UpgradePostInstallPhaseMatcher().IsMatch(span))
            {
                currentBuilder = postInstallBuilder;
            }
            else
            {
                // Lines before the first phase assignment are dropped because currentBuilder is
                // still null; the assignment lines themselves are also dropped. The untrimmed line
                // is kept so indentation survives.
                currentBuilder?.Append(line);
                currentBuilder?.AppendLine();
            }
        }

        var preInstall  = preInstallBuilder.ToString().TrimEmptyLines();
        var install     = installBuilder.ToString().TrimEmptyLines();
        var postInstall = postInstallBuilder.ToString().TrimEmptyLines();

        // Reassembling function hierarchies.
        var newFunctionBuilder = new StringBuilder();
        // For actionName "Install" this emits "## MARK: Pre-Install" followed by "${Pre-Install} =
        // {", then the same pattern for Install and Post-Install.
        newFunctionBuilder.AppendLine($"## MARK: Pre-{actionName}");
        newFunctionBuilder.AppendLine($"${{Pre-{actionName}}} = {{");
        if (preInstall.IsNotEmpty())
        {
            newFunctionBuilder.AppendLine(preInstall);
        }
        newFunctionBuilder.AppendLine("}");
        newFunctionBuilder.AppendLine();

        newFunctionBuilder.AppendLine($"## MARK: {actionName}");
        newFunctionBuilder.AppendLine($"${{{actionName}}} = {{");
        if (install.IsNotEmpty())
        {
            newFunctionBuilder.AppendLine(install);
        }
        newFunctionBuilder.AppendLine("}");
        newFunctionBuilder.AppendLine();

        newFunctionBuilder.AppendLine($"## MARK: Post-{actionName}");
        newFunctionBuilder.AppendLine($"${{Post-{actionName}}} = {{");
        if (postInstall.IsNotEmpty())
        {
            newFunctionBuilder.AppendLine(postInstall);
        }
        // The final brace gets no line break, so whatever followed the original function continues
        // directly after it.
        newFunctionBuilder.Append('}');

        return content.Remove(match.Index, match.Value.Length).Insert(match.Index, newFunctionBuilder.ToString());
    }

    /// <summary>
    /// Clears a read-only flag first so the file can be rewritten or deleted.
    /// </summary>
    private static void WritePackageInfo(string path, PackageInfo packageInfo)
    {
        var file = new FileInfo(path);
        if (file.Exists && file.IsReadOnly)
        {
            file.IsReadOnly = false;
        }

        // True when any public property value is non-null. A PackageInfo with only Notes set is
        // serialized; one with every property null leads to deleting any existing file.
        var hasNonEmptyValues = packageInfo.GetType().GetProperties().Select(prop => prop.GetValue(packageInfo)).Any(val => val is string str && str.IsNotEmpty() || val is not null);
        if (hasNonEmptyValues)
        {
            PackageInfoSerializer.Serialize(path, packageInfo);
        }
        else if (file.Exists)
        {
            file.Delete();
        }
    }

    private static void CopyImageAndConvertToPng(LogoSource? source, string target)
    {
        if (source is not null && target.IsNotEmpty())
        {
            File.WriteAllBytes(target, source.Source);
        }
    }

    private static void WriteScript(string filePath, string? content)
    {
        var file = new FileInfo(filePath);
        if (file.Exists && file.IsReadOnly)
        {
            file.IsReadOnly = false;
        }
        // If the content already begins with a BOM character, the encoder omits its own preamble,
        // so the file carries exactly one BOM; otherwise the encoder writes the preamble.
        var encoding = new UTF8Encoding(!(content?.StartsWith('\uFEFF') ?? false));
        File.WriteAllText(filePath, content, encoding);
    }

    /// <summary>
    /// Clears a read-only flag before deleting; a missing file is ignored.
    /// </summary>
    private static void DeleteFile(string filePath)
    {
        var file = new FileInfo(filePath);
        if (file.Exists)
        {
            if (file.IsReadOnly)
            {
                file.IsReadOnly = false;
            }
            file.Delete();
        }
    }

    /// <summary>
    /// Captures the single-quoted value after ModuleVersion =.
    /// </summary>
    [GeneratedRegex("ModuleVersion\\s*=\\s*'([^']+)'")]
    private static partial Regex ModuleVersionMatcher();

    /// <summary>
    /// Returns the first line's version that matches and parses; e.g. "ModuleVersion = '4.1.5'"
    /// yields 4.1.5. A missing file, or no such line, yields 0.0.
    /// </summary>
    private static Version ReadVersionFromModuleManifest(string moduleManifestPath)
    {
        if (File.Exists(moduleManifestPath))
        {
            foreach (var line in File.ReadLines(moduleManifestPath))
            {
                var match = ModuleVersionMatcher().Match(line);
                // A matched value that fails Version.TryParse is skipped and scanning continues
                // with the next line.
                if (match is { Success: true, Groups.Count: > 0 } && Version.TryParse(match.Groups[1].Value, out var version))
                {
                    return version;
                }
            }
        }
        return new Version();
    }
    
    private static PackageInfo ReadPackageInfo(string path, IAdtFilesAndFolders filesAndFolders)
    {
        PackageInfo packageInfo;
        var packageInfoFilePath = System.IO.Path.Combine(path, filesAndFolders.PackageInfoSupportFileRelativePath);
        if (File.Exists(packageInfoFilePath))
        {
            // Description and notes files are consulted only when no package info file exists.
            packageInfo = PackageInfoSerializer.Deserialize(packageInfoFilePath);
        }
        else
        {
            packageInfo = new PackageInfo
            {
                Description = ReadFileIfExists(System.IO.Path.Combine(path, filesAndFolders.DescriptionSupportFileRelativePath)),
                Notes       = ReadFileIfExists(System.IO.Path.Combine(path, filesAndFolders.NotesSupportFileRelativePath))
            };
        }
        var detectionScriptFile = System.IO.Path.Combine(path, filesAndFolders.DetectionScriptSupportFileRelativePath);
        var detectionScriptValue = ReadFileIfExists(detectionScriptFile);
        // A non-empty detection script file overrides the text of the first script detection rule,
        // or adds a new rule when none exists; the list is created if it was null.
        if (detectionScriptValue.IsNotEmpty())
        {
            packageInfo.DetectionRules ??= [];
            var scriptDetectionRule = packageInfo.DetectionRules.OfType<ScriptDetectionRule>().FirstOrDefault();
            if (scriptDetectionRule is not null)
            {
                scriptDetectionRule.DetectionScript = detectionScriptValue;
            }
            else
            {
                packageInfo.DetectionRules.Add(new ScriptDetectionRule
                {
                    EnforceSignatureCheck = CheckSignature(detectionScriptFile),
                    Is32bit               = false,
                    DetectionScript       = detectionScriptValue
                });
            }
        }

        return packageInfo;
    }
    
    private static string? ReadFileIfExists(string filePath) => File.Exists(filePath) ?
        File.ReadAllText(filePath) : null;

    /// <summary>
    /// Returns true when X509Certificate2 can load a certificate from the file and false on any
    /// exception; the certificate is disposed immediately without further checks.
    /// </summary>
    private static bool CheckSignature(string filePath)
    {
        try
        {
            // Try to load the certificate from the file
            new X509Certificate2(filePath).Dispose();
            return true; // Valid signature
        }
        catch
        {
            return false; // Invalid or unsigned
        }
    }

    // BySectionDelimeter
    [GeneratedRegex(@"(?s)\A\s*<#.*?#>")]
    private static partial Regex AdtPs1FileMainCommentMatcher();

    // ByMarkInitialization
    [GeneratedRegex(@"## MARK:\s*Initialization\s*([\s\S]*)")]
    private static partial Regex AdtPs1FileInitializationMatcher();

    // BySectionDelimeter
    [GeneratedRegex(@"(?s)\A\s*<#.*?#>")]
    private static partial Regex UpgradeMainCommentMatcher();

    // ByMarkInitialization
    [GeneratedRegex(@"(?s)## MARK: Initialization.*")]
    private static partial Regex UpgradeInitializationSectionMatcher();

    /// <summary>
    /// Matches "[CmdletBinding()]" at a line start only when "param(" follows; the lookahead does
    /// not consume the param text.
    /// </summary>
    [GeneratedRegex(@"(?m)^\[CmdletBinding\(\)\](?=\s*param\s*\()")]
    private static partial Regex UpgradeWarningSuppressionMatcher();
    
    /// <summary>
    /// Used by UpgradeInstallActions on trimmed lines, so the ^ anchor sees the assignment at the
    /// start of each line.
    /// </summary>
    [GeneratedRegex(@"^\$adtSession\.InstallPhase\s*=\s*""Pre-\$\(\$adtSession\.DeploymentType\)""")]
    private static partial Regex UpgradePreInstallPhaseMatcher();

    [GeneratedRegex(@"^\$adtSession\.InstallPhase\s*=\s*\$adtSession\.DeploymentType")]
    private static partial Regex UpgradeMainInstallPhaseMatcher();

    [GeneratedRegex(@"^\$adtSession\.InstallPhase\s*=\s*""Post-\$\(\$adtSession\.DeploymentType\)""")]
    private static partial Regex UpgradePostInstallPhaseMatcher();

    /// <summary>
    /// Captures a "## MARK:" line framed by two "##=" rule lines; the surrounding whitespace is
    /// part of the match.
    /// </summary>
    [GeneratedRegex(@"\s*##=+\s*(## MARK: [^\r\n]+)\s*##=+\s*")]
    private static partial Regex UpgradeMarkCommentsMatcher();

    /// <summary>
    /// Matches an optional leading comma and a non-mandatory SwitchParameter declaration of
    /// $TerminalServerMode or $DisableLogging, through to the end of the line.
    /// </summary>
    [GeneratedRegex(@",?\s*\[Parameter\(Mandatory\s*=\s*\$false\)\]\s*\[System\.Management\.Automation\.SwitchParameter\]\$(TerminalServerMode|DisableLogging).*")]
    private static partial Regex RemoveOldParametersMatcher();
    
    /// <summary>
    /// In multiline mode, matches either Zero-Config MSI comment line, including its indentation
    /// and trailing line break.
    /// </summary>
    [GeneratedRegex(@"(?m)^[ \t]*(?:# Zero-Config MSI support is provided when ""AppName"" is null or empty\.|# By setting the ""AppName"" property, Zero-Config MSI will be disabled\.)\r?\n?")]
    private static partial Regex RemoveOldCommentsMatcher();
}

/// <summary>
/// The default value has both options false, which gives a hard save with syntax validation.
/// </summary>
public readonly struct AppDeployToolkitSaveOptions
{
    /// <summary>
    /// When true, Config.Save receives the soft flag and the project keeps its path, draft and
    /// upgrade state.
    /// </summary>
    public bool SoftSave                    { get; init; }
    public bool SkipScriptSyntaxValidation  { get; init; }
}
