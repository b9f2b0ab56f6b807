using System.Text;
using System.Text.RegularExpressions;
using SelraTix.Package.Defaults;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;
using SelraTix.Msi.Builder;
using SelraTix.Msix.Builder;
using SelraTix.Signature.Builder;
using SelraTix.Commons;

namespace SelraTix.Package.Builder;

public partial class PackageBuilder : IPackageBuilder
{
    private readonly IPackageSerializer _packageSerializer;
    private readonly IPackageMerger _packageMerger;
    private readonly IPackageValidator _packageValidator;
    private readonly IPackageDefaultValueApplier _packageDefaultValueApplier;
    private readonly MsiBuilder _msiBuilder;
    private readonly MsixBuilder _msixBuilder;
    private readonly IDigitalSignatureBuilder _digitalSignatureBuilder;
    private readonly IPropertyReferenceResolver _propertyReferenceResolver;

    public PackageBuilder(
        IPackageSerializer packageSerializer,
        IPackageMerger packageMerger,
        IPackageValidator packageValidator,
        IPackageDefaultValueApplier packageDefaultValueApplier,
        MsiBuilder msiBuilder,
        MsixBuilder msixBuilder,
        IDigitalSignatureBuilder digitalSignatureBuilder,
        IPropertyReferenceResolver propertyReferenceResolver)
    {
        _packageSerializer = packageSerializer;
        _packageMerger = packageMerger;
        _packageValidator = packageValidator;
        _packageDefaultValueApplier = packageDefaultValueApplier;
        _msiBuilder = msiBuilder;
        _msixBuilder = msixBuilder;
        _digitalSignatureBuilder = digitalSignatureBuilder;
        _propertyReferenceResolver = propertyReferenceResolver;
    }

    public void Build(string packagePath, IDictionary<string, string> buildProps, ProgressCallback progressCallback)
    {
        progressCallback.SetMessage($"Reading package from {packagePath}...");
        string packageAsString = File.ReadAllText(packagePath);
        // Order matters here: build properties are resolved, then environment variables expanded,
        // both on the raw text before it is deserialized. Substituted values can therefore
        // contribute structure, and environment values are escaped for the serializer format.
        packageAsString = _propertyReferenceResolver.ReplaceAllReferences(packageAsString, buildProps);
        packageAsString = ExpandEnvironmentVariables(packageAsString);
        Package package = _packageSerializer.Deserialize<Package>(packageAsString);
        // Entries are expanded before validation, so the validator sees the per-file list and not
        // the directory entries.
        ExpandFileSystemEntries(package);
        bool fatalError = ValidatePackage(package, progressCallback);
        if (fatalError)
        {
            return;
        }

        progressCallback.SetMessage("Preparing files for build...");
        // This merges, applies defaults and stages signed files. The staging here must finish
        // before signing below, because signing works on the staged copies.
        Dictionary<OutputType, BasePackage> packagesForBuild = PreparePackagesForBuild(package);
        foreach (BasePackage packageForBuild in packagesForBuild.Values)
        {
            // Build and temp directories are cleared before signing and building, so outputs from
            // earlier runs are not picked up. Staging directories are not cleared here, because
            // they were just filled by PreparePackagesForBuild.
            packageForBuild.BuildDirectory.DeleteDirectory();
            packageForBuild.TempDirectory.DeleteDirectory();
        }

        foreach (BasePackage packageForBuild in packagesForBuild.Values)
        {
            // All packages are signed before any is built, so an MSI and MSIX that share a staged
            // file both see the signed copy.
            _digitalSignatureBuilder.SignFiles(packageForBuild, progressCallback);
        }

        foreach ((OutputType outputType, BasePackage packageToBuild) in packagesForBuild)
        {
            progressCallback.SetMessage($"Preparing to build {outputType.ToString().ToUpper()} package...");

            Directory.CreateDirectory(packageToBuild.BuildDirectory);

            if (outputType == OutputType.Msi)
            {
                var msiPackage = (MsiPackage)packageToBuild;
                string codeBase = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)!;
                // A BaseMsi set in the definition takes precedence. Otherwise the Default.msi next
                // to this assembly is used.
                msiPackage.BaseMsi ??= Path.Combine(codeBase, "Default.msi");
                var buildSettings = new MsiBuildSettings
                {
                    SavedBy = "SelraTix",
                    CreatingApp = $"SelraTix Dev {GetGalberioVersion()}",
                    ProgressCallback = progressCallback,
                    HandleFileImportErrorsCallback = (error) => HandleFileImportErrorsCallback(error, progressCallback)
                };

                _msiBuilder.Build(msiPackage, buildSettings);
            }
            else if (outputType == OutputType.Msix)
            {
                var msixPackage = (MsixPackage)packageToBuild;
                var packageVersion = new System.Version(msixPackage.Version);
                // the Version entry in Appxmanifest needs all four parts, a missing revision is set to zero https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-identity
                // this was coded to follow Microsoft's best practice recommendation for application updates. https://learn.microsoft.com/en-us/windows/msix/package/app-updates-best-practices#label-package-version-naming
                if (packageVersion.Revision < 0)
                {
                    msixPackage.Version = new System.Version(packageVersion.Major, packageVersion.Minor, packageVersion.Build, 0).ToString();
                }

                // Enforce the rule that the package publisher must match the digital signature subject
                if (msixPackage.DigitalSignature is not null)
                {
                    // This runs after defaults and signing setup, so it overwrites any Publisher
                    // given in the definition.
                    msixPackage.Publisher = msixPackage.DigitalSignature.Subject;
                }

                _msixBuilder.Build(msixPackage, progressCallback);
            }
            else
            {
                // Only Msi and Msix are put into packagesForBuild by MergePackages, so reaching
                // this branch means a new OutputType was added without a builder.
                throw new NotSupportedException("Unsupported output type.");
            }

            string packageFullPath = Path.GetFullPath(Path.Combine(packageToBuild.OutputDirectory, packageToBuild.OutputFileName));
            progressCallback.SetMessage($"{outputType.ToString().ToUpper()} package built at {packageFullPath}");
        }

        foreach ((OutputType outputType, BasePackage packageToBuild) in packagesForBuild)
        {
            // Staging is removed only after every package has built, because packages in a shared
            // group read from the same staging directory.
            packageToBuild.StagingDirectory.DeleteDirectory();
        }
    }

    /// <summary>
    /// The top-level entries and each output-specific section are expanded separately, before the
    /// merger combines them.
    /// </summary>
    private static void ExpandFileSystemEntries(Package package)
    {
        ExpandFileSystemEntries((BasePackage)package);
        if (package.Msi is not null)
        {
            ExpandFileSystemEntries(package.Msi);
        }
        if (package.Msix is not null)
        {
            ExpandFileSystemEntries(package.Msix);
        }
    }

    private static void ExpandFileSystemEntries(BasePackage package)
    {
        // Use LINQ to group and reduce the file list for the build to weed out duplicates and to ensure the sort order is consistent.
        package.FileSystemEntries = (package.FileSystemEntries ?? [])
            .SelectMany(fse =>
            {
                // Entries without a source pass through untouched and are exempt from
                // de-duplication below.
                if (fse.SourcePath.IsEmpty())
                {
                    return fse.ToSingletonList();
                }

                if (!Directory.Exists(fse.SourcePath) && !File.Exists(fse.SourcePath))
                {
                    // wildcard pattern or a file that may be created later in a prior build action
                    return fse.ToSingletonList();
                }

                FileAttributes attributes = File.GetAttributes(fse.SourcePath);

                if (!attributes.HasFlag(FileAttributes.Directory))
                {
                    // A target ending in a backslash names a folder, so the source file name is
                    // appended. For example, source "bin\a.dll" with target "App\" gives
                    // "App\a.dll".
                    if (fse.TargetPath.EndsWith("\\"))
                    {
                        string sourceFileName = Path.GetFileName(fse.SourcePath);
                        fse.TargetPath = CombineTargetPath(fse.TargetPath, sourceFileName);
                    }
                    return fse.ToSingletonList();
                }

                // Each file and subdirectory under the folder becomes its own entry, keeping its
                // path relative to the source root under the original target.
                return Directory.GetFileSystemEntries(fse.SourcePath, "*", SearchOption.AllDirectories)
                    .Select(path =>
                    {
                        // This assumes the enumerated paths start with fse.SourcePath exactly as
                        // written, so the slice leaves only the relative part.
                        string relativePath = path[fse.SourcePath.Length..].TrimStart('\\');
                        string targetPath = CombineTargetPath(fse.TargetPath, relativePath);

                        return new FileSystemEntry
                        {
                            SourcePath = path,
                            TargetPath = targetPath
                        };
                    });
            })
            .GroupBy(fse => fse.SourcePath)
            .SelectMany(group =>
            {
                // Do not de-duplicate entries without a source path
                if (group.Key.IsEmpty())
                {
                    return group.AsEnumerable();
                }

                // Only return the last entry for a given source
                return group.Last().ToSingletonList();
            })
            .ToList();
    }

    /// <summary>
    /// This copies one entry into the staging tree and repoints the entry's SourcePath at the copy.
    /// Any shortcut icon that referenced the original path is moved to the copy as well.
    /// </summary>
    private static void StageFile(BasePackage package, FileSystemEntry entry, string stagingDirectory)
    {
        var sourceFileAttributes = File.GetAttributes(entry.SourcePath);
        string targetPath = entry.TargetPath;
        string? anchor = Path.GetPathRoot(entry.TargetPath);
        if (anchor is not null)
        {
            // The root of the target (for example a drive or anchor) is stripped, so the path
            // nests under the staging directory and Path.Combine does not discard the staging
            // prefix.
            targetPath = entry.TargetPath[anchor.Length..];
        }
        string fileFullPath = Path.Combine(stagingDirectory, targetPath);

        if (sourceFileAttributes.HasFlag(FileAttributes.Directory))
        {
            Directory.CreateDirectory(fileFullPath);
        }
        else if (!File.Exists(fileFullPath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileFullPath)!);
            File.Copy(entry.SourcePath, fileFullPath);
        }

        // The pre-staging path is kept because shortcut icons still refer to the original
        // location.
        string originalSourcePath = entry.SourcePath;
        entry.SourcePath = fileFullPath;

        if (package.Shortcuts.IsNotEmpty())
        {
            foreach (var shortcut in package.Shortcuts)
            {
                if (shortcut.Icon is not null)
                {
                    string shortcutIconFullPath = Path.GetFullPath(shortcut.Icon.SourcePath);
                    string originalSourceFullPath = Path.GetFullPath(originalSourcePath);
                    if (shortcutIconFullPath.Equals(originalSourceFullPath, StringComparison.OrdinalIgnoreCase)) // path ignore case used for building on Windows
                    {
                        shortcut.Icon = IconSource.FromPath(fileFullPath, returnInvalid: false);
                    }
                }
            }
        }
    }

    private static string GetGalberioVersion()
    {
        string assemblyFullPath = System.Reflection.Assembly.GetEntryAssembly()!.Location;
        var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyFullPath).FileVersion;
        return version!;
    }

    private static bool HandleFileImportErrorsCallback(IReadOnlyCollection<FileImportError> errors, ProgressCallback progressCallback)
    {
        foreach (var error in errors)
        {
            progressCallback.SetError($"{error.Error.TrimEnd('.')} - \"{error.Path}\"");
        }
        // Returning false after reporting every error; the meaning of this result is decided by
        // MsiBuilder.
        return false;
    }

    /// <summary>
    /// This adds the updater binaries, its ini config, the app icon, ini entries, MSI properties
    /// and an auto-start LocalSystem service to the MSI. It runs after defaults are applied,
    /// because it dereferences InstallDir, Icon and Updater settings without checks.
    /// </summary>
    private static void ConfigureUpdater(MsiPackage msiPackage)
    {
        string updaterFilesDir = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)!, "Updater");
        var targetUpdaterDir = Path.Combine(msiPackage.InstallDir!, "Updater");

        // Add the updater exe and library to the file system entries for the package
        var updaterFiles = Directory.EnumerateFiles(updaterFilesDir);
        foreach (var updaterFilePath in updaterFiles)
        {
            var fse = new FileSystemEntry
            {
                SourcePath = updaterFilePath,
                TargetPath = Path.Combine(targetUpdaterDir, Path.GetFileName(updaterFilePath)),
                Feature = "Updater"
            };
            msiPackage.FileSystemEntries.Add(fse);
        }

        // Create a temporary directory for the updater config file and icon if it does not yet exist
        if (!Directory.Exists(msiPackage.TempDirectory))
        {
            Directory.CreateDirectory(msiPackage.TempDirectory);
        }

        // Add the updater config file to the MSI
        string updaterConfigFile = Path.Combine(msiPackage.TempDirectory, "SelraTix.Updater.ini");
        string updaterConfigFileInstallPath = Path.Combine(targetUpdaterDir, "SelraTix.Updater.ini");
        // The config is written at build time with current package values, and the IniFiles entry
        // below also writes installer property placeholders into the same installed file.
        MsiUpdaterConfigSerializer.Serialize(msiPackage, updaterConfigFile);
        var updaterConfigFileFse = new FileSystemEntry
        {
            SourcePath = updaterConfigFile,
            TargetPath = updaterConfigFileInstallPath,
            Feature = "Updater"
        };
        msiPackage.FileSystemEntries.Add(updaterConfigFileFse);

        // Save the current icon so that it can be included with the updater
        string iconFile = Path.Combine(msiPackage.TempDirectory, "AppLogo.ico");
        string iconInstallPath = Path.Combine(targetUpdaterDir, "AppLogo.ico");
        // Icon.Index defaults to 0 when not set.
        var iconStream = IconExtractor.ExtractIconAsStream(msiPackage.Icon!.SourcePath, msiPackage.Icon!.Index.GetValueOrDefault());
        try
        {
            File.WriteAllBytes(iconFile, iconStream.ToArray());
            var iconFileFse = new FileSystemEntry
            {
                SourcePath = iconFile,
                TargetPath = iconInstallPath,
                Feature = "Updater"
            };
            msiPackage.FileSystemEntries.Add(iconFileFse);
        }
        finally
        {
            iconStream.Dispose();
        }

        // Add the updater config file for inclusion on the installed app
        msiPackage.IniFiles ??= [];
        msiPackage.IniFiles.Add(new MsiIniFile
        {
            Feature = "Updater",
            TargetPath = updaterConfigFileInstallPath,
            Sections =
            [
                new()
                {
                    Section = "App",
                    Values =
                    [
                        new()
                        {
                            Key = "Version",
                            Value = "[ProductVersion]",
                            UseRawValue = true
                        },
                        new()
                        {
                            Key = "VersionUrl",
                            Value = "[MpReleaseNotesUrl]",
                            UseRawValue = true
                        },
                        new()
                        {
                            Key = "PublisherUrl",
                            Value = "[MpPublisherUrl]",
                            UseRawValue = true
                        },
                        new()
                        {
                            Key = "TncUrl",
                            Value = "[MpTncUrl]",
                            UseRawValue = true
                        },
                        new()
                        {
                            Key = "Description",
                            Value = "[MpDescription]",
                            UseRawValue = true
                        }
                    ]
                },
                new()
                {
                    Section = "Scheduling",
                    Values =
                    [
                        new MsiIniFileValue
                        {
                            Key = "Enabled",
                            Value = "[UPDATE_SCHEDULING_ENABLED]",
                            UseRawValue = true
                        },
                        new MsiIniFileValue
                        {
                            Key = "InitialDelay",
                            Value = "[UPDATE_SCHEDULING_STARTUP_DELAY]",
                            UseRawValue = true
                        },
                        new MsiIniFileValue
                        {
                            Key = "Interval",
                            Value = "[UPDATE_SCHEDULING_INTERVAL]",
                            UseRawValue = true
                        },
                        new MsiIniFileValue
                        {
                            Key = "RetryInterval",
                            Value = "[UPDATE_SCHEDULING_RETRY_INTERVAL]",
                            UseRawValue = true
                        }
                    ]
                },
                new()
                {
                    Section = "Logging",
                    Values =
                    [
                        new MsiIniFileValue
                        {
                            Key = "InstallerLogsRetentionDays",
                            Value = "[UPDATE_LOGGING_INSTALLER_LOGS_RETENTION_DAYS]",
                            UseRawValue = true
                        }
                    ]
                },
                new()
                {
                    Section = "Notifications",
                    Values =
                    [
                        new MsiIniFileValue
                        {
                            Key = "Enabled",
                            Value = "[UPDATE_NOTIFICATIONS_ENABLED]",
                            UseRawValue = true
                        }
                    ]
                }
            ]
        });

        // Add properties required by the updater
        msiPackage.Properties ??= [];
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_SCHEDULING_ENABLED",
            Value = msiPackage.Updater.Scheduling.Enabled.GetValueOrDefault().ToString().ToLower(),
            SaveOnRepair = true
        });
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_SCHEDULING_STARTUP_DELAY",
            Value = msiPackage.Updater.Scheduling.InitialDelay.ToString(),
            SaveOnRepair = true
        });
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_SCHEDULING_INTERVAL",
            Value = msiPackage.Updater.Scheduling.Interval.ToString(),
            SaveOnRepair = true
        });
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_SCHEDULING_RETRY_INTERVAL",
            Value = msiPackage.Updater.Scheduling.RetryInterval.ToString(),
            SaveOnRepair = true
        });
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_LOGGING_INSTALLER_LOGS_RETENTION_DAYS",
            Value = msiPackage.Updater.Logging.InstallerLogsRetentionDays.ToString(),
            SaveOnRepair = true
        });
        msiPackage.Properties.Add(new MsiProperty
        {
            Name = "UPDATE_NOTIFICATIONS_ENABLED",
            Value = msiPackage.Updater.Notifications.Enabled.GetValueOrDefault().ToString().ToLower(),
            SaveOnRepair = true
        });

        // Add the scheduled task service
        msiPackage.Services ??= [];
        msiPackage.Services.Add(new()
        {
            Name = msiPackage.Updater.ServiceName,
            DisplayName = msiPackage.Updater.ServiceDisplayName,
            Description = msiPackage.Updater.ServiceDescription,
            Executable = Path.Combine(targetUpdaterDir, "SelraTix.Updater.exe"),
            StartAccount = ServiceStartAccount.LocalSystem,
            StartupType = ServiceStartupType.Auto,
            Msi = new()
            {
                ServiceType = MsiServiceType.OwnProcess,
                ErrorControl = MsiServiceErrorControl.Normal
            }
        });
    }

    /// <summary>
    /// This matches %NAME% where NAME has no % or quote and the opening % does not follow another
    /// %. "%%" sequences are left for the later unescape step.
    /// </summary>
    [GeneratedRegex("(?<!%)%([^%\"]+)%")]
    private static partial Regex EnvironmentVariableMatcher();

    private string ExpandEnvironmentVariables(string packageAsString)
    {
        var sb = new StringBuilder(packageAsString);
        int lengthDelta = 0;
        var matches = EnvironmentVariableMatcher().Matches(packageAsString); // only match on valid env variable format.
        foreach (Match match in matches)
        {
            // Environment.ExpandEnvironmentVariables returns text it cannot resolve unchanged, so
            // an equal result means the variable is not defined. The match already includes both %
            // signs, so a defined variable is swapped in whole.
            string environmentVariableValue = Environment.ExpandEnvironmentVariables(match.Value); // match.Value includes the % chars

            // only escape when environment variable was matched (did not change).
            if (string.Equals(environmentVariableValue, match.Value, StringComparison.OrdinalIgnoreCase))
            {
                environmentVariableValue = string.Empty;    // don't replace variables that don't exists. XML doesnt like "%" symbols, so removing them.
            }
            else
            {
                environmentVariableValue = _packageSerializer.Escape(environmentVariableValue);
            }

            // Each earlier replacement moves later text by its change in length, but match.Index
            // refers to the original string. lengthDelta holds the running difference. For
            // example, replacing "%A%" (3 chars) with "xyz12" (5 chars) moves every later index 2
            // to the right.
            sb.Remove(match.Index + lengthDelta, match.Value.Length);
            sb.Insert(match.Index + lengthDelta, environmentVariableValue);
            // This is updated after the insert, so the current match still uses the shift built up
            // by the matches before it.
            lengthDelta += environmentVariableValue.Length - match.Value.Length;
        }

        string expanded = sb.ToString();
        // This runs after expansion, so "%%" survives the matcher as a literal (the lookbehind
        // skips a % that follows a %) and is reduced to one "%" here. For example, "100%%" becomes
        // "100%".
        expanded = expanded.Replace("%%", "%"); // only allow these two chars to occur sequentially, as per MSI properties naming convention.
        return expanded;
    }

    private bool ValidatePackage(Package package, ProgressCallback progressCallback)
    {
        progressCallback.SetMessage("Validating package...");

        // Results are sorted by severity, then XPath with natural number order, then message, so
        // reports come out in a stable order.
        var validationResults = _packageValidator.Validate(package)
            .OrderBy(result => result.Severity).ThenBy(result => result.XPath, new AlphanumericComparer()).ThenBy(result => result.Message);

        var warnings = validationResults.Where(validationResult => validationResult.Severity == Severity.WARNING).ToList();
        var errors = validationResults.Where(validationResult => validationResult.Severity == Severity.ERROR).ToList();

        if (errors.IsNotEmpty())
        {
            progressCallback.SetMessage("Package validation failed.");
        }
        else if (warnings.IsNotEmpty())
        {
            progressCallback.SetMessage("Package validation completed with warnings.");
        }

        warnings.ForEach(warning => progressCallback.SetWarning($"{warning.XPath} | {warning.Message}"));
        errors.ForEach(error => progressCallback.SetError($"{error.XPath} | {error.Message}"));

        // Only errors stop the build. Warnings are reported and the build goes on.
        return errors.IsNotEmpty();
    }

    /// <summary>
    /// Merges the top-level package properties with specific output-type properties, creating the fully qualified package for a build.
    /// </summary>
    private Dictionary<OutputType, BasePackage> MergePackages(Package package)
    {
        var packagesForBuild = new Dictionary<OutputType, BasePackage>();
        if (package.OutputTypes.Contains(OutputType.Msi))
        {
            // An output type listed without its own section is merged against an empty one, so it
            // gets top-level values only. The merged result replaces the section on the package.
            var msiPackage = _packageMerger.Merge(package, package.Msi ?? new());
            package.Msi = msiPackage;
            packagesForBuild.Add(OutputType.Msi, msiPackage);
        }
        if (package.OutputTypes.Contains(OutputType.Msix))
        {
            var msixPackage = _packageMerger.Merge(package, package.Msix ?? new());
            package.Msix = msixPackage;
            packagesForBuild.Add(OutputType.Msix, msixPackage);
        }

        return packagesForBuild;
    }

    private Dictionary<OutputType, BasePackage> PreparePackagesForBuild(Package package)
    {
        Dictionary<OutputType, BasePackage> packagesForBuild = MergePackages(package);

        // set default values for properties that are not specified in the MP config file
        foreach ((OutputType outputType, BasePackage packageForBuild) in packagesForBuild)
        {
            _packageDefaultValueApplier.Apply(packageForBuild);

            // In case the user did not use the extension for the output name, make sure to add one.
            if (!packageForBuild.OutputFileName.EndsWith($".{outputType}", StringComparison.OrdinalIgnoreCase))
            {
                packageForBuild.OutputFileName += $".{outputType}";
            }

            // add Updater service
            if (packageForBuild is MsiPackage msiPackage)
            {
                if (msiPackage.Updater is not null)
                {
                    ConfigureUpdater(msiPackage);
                }
            }
        }

        // if any package uses digital signatures, all signed packages must reference the same files.
        // We signed the files up front, so that the MSIX framework and MSI framework won't have to sign them and produce duplicate files,
        // but we also need to keep the installers in sync by making sure they are referencing the same files.
        var packagesWithDigitalSignatures = packagesForBuild
        .Where(p => p.Value.DigitalSignature != null);

        // Staging, and the repointing of SourcePath at staged copies, happens only when at least
        // one package is signed. Unsigned packages keep their original source paths.
        if (packagesWithDigitalSignatures.Any())
        {
            // This object will store a distinct list of signed files and the packages for each unique file,
            // so that duplicate files, can be reduced down to a single target path,
            // so that both packages reference the same file for the given target path.
            var filesGroupedByFile = packagesWithDigitalSignatures
                // Expand the sub-directories to individual files, so that different definitions for a directory, can be reduced to unique source and target files.
                .SelectMany(p => p.Value.FileSystemEntries.Select(fse => new
                {
                    FilesSystemEntry = fse,
                    OutputType = p.Key,
                    Package = p.Value
                }))
                // Grouping them into packages with the same output directory and digital signature,
                // so that we ensure files that shared a common install directory and signing certificate,
                // will produce the same resulting files.
                .GroupBy(f => new
                {
                    f.Package.OutputDirectory,
                    f.Package.DigitalSignature,
                    Exclusions = string.Join('_', f.Package.DigitalSignature.Exclusions ?? [])
                });

            // Sharing is tried only when every signed package falls into one group. With several
            // groups, each stages alone.
            bool sharedFilesPresent = filesGroupedByFile.Count() == 1;
            foreach (var packagesGroupedByOutputDirSigAndExclusions in filesGroupedByFile)
            {
                string stagingDirectory = packagesGroupedByOutputDirSigAndExclusions.First().Package.StagingDirectory;
                stagingDirectory.DeleteDirectory();

                if (sharedFilesPresent)
                {
                    // Reduce the duplicate files by the definition specified for the file in each package's FileSystemEntry list.
                    // For example, for "MyApp\SomeFolder" in both packages, but for one definition, only the EXE file was stipulated in the list of files
                    // while the other package included the entire SomeFolder directory the EXE will be grouped by target path,
                    // so that matching the file by SorcePath, it will only be copied once, and the staging directory will reflect the correct list of files for the package build (SomeFolder with the EXE).
                    var filesGroupedByTargetPath = packagesGroupedByOutputDirSigAndExclusions.GroupBy(f => f.FilesSystemEntry.TargetPath);
                    foreach (var groupedFile in filesGroupedByTargetPath)
                    {
                        // Packages agree on this target only if all point at one source. In that
                        // case one staged copy serves them all. Otherwise each output type gets
                        // its own subfolder.
                        if (groupedFile.Select(f => f.FilesSystemEntry.SourcePath).Distinct().Count() == 1)
                        {
                            // Stage the file under a common directory, because both packages reference the same definition for the file (or a subdirectory that contains the same file)
                            foreach (var f in groupedFile)
                            {
                                StageFile(f.Package, f.FilesSystemEntry, stagingDirectory);
                            }
                        }
                        else
                        {
                            // group by target file indicates the package configurations differ for the file's SourceFile value
                            foreach (var f in groupedFile)
                            {
                                // A per-type subfolder keeps differing sources for the same target
                                // path from overwriting each other.
                                string staingDirectoryForPackageType = Path.Combine(stagingDirectory, f.OutputType.ToString());
                                StageFile(f.Package, f.FilesSystemEntry, staingDirectoryForPackageType);
                            }
                        }
                    }
                }
                else
                {
                    // The packages don't have any duplicate target packages.
                    // Move the staging folders for each package to a unique staging path, so that the build processes can run in parallel.
                    foreach (var f in packagesGroupedByOutputDirSigAndExclusions)
                    {
                        // Each output type stages into its own subfolder, so the packages do not
                        // share staged files.
                        string staingDirectoryForPackageType = Path.Combine(stagingDirectory, f.OutputType.ToString());
                        StageFile(f.Package, f.FilesSystemEntry, staingDirectoryForPackageType);
                    }
                }
            }
        }

        return packagesForBuild;
    }
}
