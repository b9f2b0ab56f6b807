/*
 * Turns file type associations into uap3 file type association extensions on the applications of
 * the MSIX manifest. The associations come from two sources: registry data in the build context
 * and explicit FileAssociation entries in the request. Execute gathers ProgIds from the four
 * Classes roots and from FileAssociations subkeys under HKLM\SOFTWARE\Clients, merges them with
 * the explicit entries into one map keyed by dotted extension, and for each entry finds the
 * packaged application its command or executable names. AddToManifest then finds or creates that
 * application's extension element for the extension and adds the verbs. Each new verb is
 * registered with a processor that, once everything is added, leaves an extension claimed by
 * several applications on just one of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;
using SelraTix.Msix;
using Registry = SelraTix.Package.Registry;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Build operation that acts only when the request has registry data or explicit file
    /// associations. It edits the Applications of context.Manifest in place and has no instance
    /// fields.
    /// </summary>
    class AddFileTypeAssociationOperation : IMsixBuildOperation
    {
        private const string HkcuClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string HkcuWow64ClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Classes";
        private const string HklmClassesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes";
        private const string HklmWow64ClassesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Classes";
        private const string ClientsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients";
        private const string ShellNewSubKey = "ShellNew";
        private const string ShellSubKey = "shell";
        private const string DefaultIconSubKey = "DefaultIcon";
        private const string CommandSubKey = "command";
        private const string OpenWithProgIdsSubKey = "OpenWithProgIds";
        private const string FileAssociationsSubKey = "FileAssociations";

        /// <summary>
        /// Order matters: CollectAllClasses keeps the last node for each subkey name. A name under
        /// HKLM\SOFTWARE\Classes overrides the same name under the HKLM Wow6432Node, and both HKLM
        /// roots override the HKCU roots.
        /// </summary>
        private static readonly ICollection<string> ClassesKeys = new List<string>{ HkcuWow64ClassesKey, HkcuClassesKey, HklmWow64ClassesKey, HklmClassesKey };

        public void Execute(MsixBuildContext context)
        {
            if (!context.Request.Registries.IsEmpty() || !context.Request.FileAssociations.IsEmpty())
            {
                context.ProgressCallback.SetMessage("Adding file type associations...");

                CrossAppAssociationProcessor caap = new CrossAppAssociationProcessor();

                // Keys are matched case-insensitively. When several applications share an
                // executable, the first one is used.
                var allExecutables = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>())
                    .Where(app => app.Executable.IsNotEmpty())
                    .GroupBy(app => app.Executable, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(
                        group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

                // Sorted by extension, so entries are added to the manifest in a stable order. The
                // three fills below overwrite earlier values, so explicit request entries beat
                // Classes associations, which beat Clients associations. The default comparer is
                // case-sensitive, so keys differing only in case stay separate.
                var merged = new SortedDictionary<string, object>();

                if (context.Request.Registries.IsNotEmpty())
                {
                    // Every top-level Classes subkey, extensions and ProgIds alike, used both to
                    // find extension keys and to resolve ProgId names.
                    var allClasses = CollectAllClasses(context);

                    var extensionsAndProgIds = CollectFileAssociationsInClasses(context, allClasses);

                    // Clients entries are written first so that an extension also found under
                    // Classes is overwritten by the Classes ProgId.
                    CollectFileAssociationsInClients(context, allClasses)
                            .ForEach(extAndProgId => merged[FormatFileTypeKey(extAndProgId.Key)] = extAndProgId.Value);

                    extensionsAndProgIds
                            .ForEach(extAndProgId => merged[FormatFileTypeKey(extAndProgId.Key)] = extAndProgId.Value);
                }
                
                if (context.Request.FileAssociations.IsNotEmpty())
                {
                    // FileType is normalised, so "txt" and ".txt" both land on ".txt" and replace
                    // any registry-derived entry for that extension.
                    context.Request.FileAssociations.ForEach(fa => merged[FormatFileTypeKey(fa.FileType)] = fa);
                }

                // Each value is either a ProgId node from the registry or an explicit
                // FileAssociation; the pattern match picks the handler.
                merged.ForEach(extAndProgId =>
                {
                    if (extAndProgId.Value is MsixRegistryTreeNode progIdNode)
                    {
                        AddFileAssocationFromRegistry(context, progIdNode, extAndProgId.Key, caap, allExecutables);
                    }
                    else if (extAndProgId.Value is FileAssociation fileAssociation)
                    {
                        AddFileAssociation(context, fileAssociation, extAndProgId.Key, caap, allExecutables);
                    }
                });

                // Must run after every extension has been added, since it compares all
                // applications that registered verbs for the same extension.
                caap.Process();
            }
        }

        /// <summary>
        /// Adds every verb of an explicit association to the application whose executable matches
        /// fileAssociation.Executable after environment expansion and path conversion. With no
        /// match the association is dropped without error.
        /// </summary>
        private void AddFileAssociation(MsixBuildContext context, FileAssociation fileAssociation, 
            string fileAssociationAsExtension, CrossAppAssociationProcessor caap, 
            IDictionary<string, CT_ApplicationsApplication> allExecutables)
        {
            CT_ApplicationsApplication application = FindExecutableApplication(context, allExecutables, fileAssociation.Executable);

            if (application == null)
            {
                return;
            }

            foreach (Verb verb in fileAssociation.Verbs)
            {
                // Spaces are removed only from the id: "Open with editor" gives id
                // "Openwitheditor", while the display value keeps the original name.
                AddToManifest(context, application, fileAssociationAsExtension, verb.Name.Replace(" ", String.Empty), verb.Name,
                                    verb.Arguments, fileAssociation.Icon, caap);
            }
        }

        /// <summary>
        /// Each child of the ProgId's shell key is one verb. Its default value is the display text,
        /// and the default value of its command subkey is the command line used to pick the
        /// application and its arguments. A ProgId without shell verbs adds nothing.
        /// </summary>
        private void AddFileAssocationFromRegistry(MsixBuildContext context, MsixRegistryTreeNode progIdNode,
            string fileAssociationAsExtension, CrossAppAssociationProcessor caap,
            IDictionary<string, CT_ApplicationsApplication> allExecutables)
        {
            MsixRegistryContext registryContext = context.RegistryContext;
            MsixRegistryTreeNode shellNode = registryContext.FindNode(CombineKey(progIdNode.Key, ShellSubKey));
            if (shellNode == null || shellNode.Children.IsEmpty())
            {
                return;
            }

            // The DefaultIcon default value, or null when the key or value is missing. The same
            // IconSource is reused for every verb of this ProgId.
            string icon = registryContext.FindNode(CombineKey(progIdNode.Key, DefaultIconSubKey))?.FindRegValueByName()?.Value?.ToString();

            IconSource iconSource = IconSource.FromPath(icon);

            foreach (MsixRegistryTreeNode verb in shellNode.Children)
            {
                Registry verbValue = verb.FindRegValueByName();

                // A verb with no command subkey, no default command value, or a command naming no
                // packaged executable is skipped; the other verbs of the ProgId are still added.
                MsixRegistryTreeNode commandNode = registryContext.FindNode(CombineKey(verb.Key, CommandSubKey));
                if (commandNode != null)
                {
                    Registry command = commandNode.FindRegValueByName();
                    if (command != null)
                    {
                        string commandFullPath = command.Value.SafeToString();
                        CT_ApplicationsApplication application = FindExecutableApplication(context, allExecutables, commandFullPath, isExecutableWithArgs:true);
                        if (application != null)
                        {
                            // The verb key name, such as "open", becomes the verb id. The
                            // parameters are what ExtractCommandArgs derives from the full command
                            // given the application's executable.
                            AddToManifest(context, application, fileAssociationAsExtension, verb.SubKey, verbValue?.Value?.ToString(),
                                    MsixHelpers.ExtractCommandArgs(context, application.Executable, commandFullPath), iconSource, caap);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps one file type association extension per extension on the application, attaches a
        /// logo once, and appends the verb unless its id already exists. The Items arrays are
        /// edited as lists, which is why both are stored back at the end.
        /// </summary>
        private void AddToManifest(MsixBuildContext context, CT_ApplicationsApplication application, string extension, 
            string verbId, string verbValue, string arguments, IconSource iconSource, CrossAppAssociationProcessor caap)
        {
            if (application.Extensions == null)
            {
                application.Extensions = new CT_ApplicationExtensions();
            }
            List<object> extensions = application.Extensions.Items?.ToList() ?? new List<object>();

            // An existing extension matches when the first SupportedFileTypes entry of its
            // association equals the extension, ignoring case. The foreach returns on that first
            // entry, so later entries are not compared.
            var extension8 = extensions.Where(ext => ext is Extension8)
                .Select(ext => (Extension8)ext)
                .Where(ext => ext.ItemElementName == ItemChoiceType1.ApplicationExtensionFileTypeAssociation)
                .Where(ext =>
                {
                    switch (ext.Item)
                    {
                        case CT_FileTypeAssociation1 fta:
                            foreach (object ftaSupportedFileType in fta.SupportedFileTypes)
                            {
                                return ftaSupportedFileType is CT_FTASupportedFileTypesFileType fileType && extension.Equals(fileType.Value, StringComparison.OrdinalIgnoreCase);
                            }

                            break;
                    }

                    return false;
                })
                .FirstOrDefault();

            if (extension8 == null)
            {
                // Added to the list at once so the final write-back includes it.
                extension8 = new Extension8
                {
                    Category = ST_ApplicationExtensionCategory_Uap3.windowsFileTypeAssociation,
                    ItemElementName = ItemChoiceType1.ApplicationExtensionFileTypeAssociation,
                };
                extensions.Add(extension8);
            }

            // Also covers an existing Extension8 whose Item is not a file type association. For
            // ".TXT" the name becomes "txt", while the supported file type keeps ".TXT" as given.
            if (!(extension8.Item is CT_FileTypeAssociation1 fileTypeAssociation))
            {
                fileTypeAssociation = new CT_FileTypeAssociation1
                {
                    Name = extension.TrimStart('.').ToLower(),
                    SupportedFileTypes = new object[] {
                        new CT_FTASupportedFileTypesFileType
                        {
                            Value = extension
                        }
                    }
                };
                extension8.Item = fileTypeAssociation;
            }

            // Created once per association and shared by every verb later added for this
            // extension.
            if (!(fileTypeAssociation.FileTypeAssociationSupportedVerbsChoice is SupportedVerbs supportedVerbs))
            {
                supportedVerbs = new SupportedVerbs();
                fileTypeAssociation.FileTypeAssociationSupportedVerbsChoice = supportedVerbs;
            }

            // The first call that brings an icon sets the logo; later calls leave it. For ".txt"
            // the asset id is "txt.png": Trim removes dots from both ends and keeps the case. If
            // AddAsset returns an empty name no logo is set, so a later call can still try.
            if (iconSource != null && fileTypeAssociation.Logo3 == null)
            {
                string assetId = $"{extension.Trim('.')}.png";
                string fileName = MsixAssetHandler.AddAsset(context, assetId, iconSource);
                if (fileName.IsNotEmpty())
                {
                    fileTypeAssociation.Logo3 = new Logo2
                    {
                        Value = fileName
                    };
                }
            }

            List<object> verbs = supportedVerbs.Items?.ToList() ?? new List<object>();

            // Ids are compared case-sensitively, so "open" and "Open" are both added. A duplicate
            // id keeps the first verb's text and parameters and is not registered with caap again.
            if (!verbs.Where(verb => verb is CT_Verb1).Select(verb => verb as CT_Verb1)
                    .Any(verb => verb.Id.Equals(verbId)))
            {
                CT_Verb1 ctVerb1 = new CT_Verb1
                {
                    Id = verbId,
                    Value = verbValue.IsNotEmpty() ? verbValue : verbId,
                    Parameters = arguments
                };
                verbs.Add(ctVerb1);

                // Records which application and Extension8 claimed this extension, for the
                // cross-application pass in Process.
                caap.Register(extension, application, extension8, supportedVerbs, ctVerb1);
            }

            supportedVerbs.Items = verbs.ToArray();

            application.Extensions.Items = extensions.ToArray();
        }

        /// <summary>
        /// Returns every direct child of those Classes roots that exist and have children, keyed by
        /// subkey name. GroupBy keeps source order within a group, so Last() takes the node from
        /// the latest root in ClassesKeys: ".txt" under both HKCU and HKLM Classes resolves to the
        /// HKLM node. Names are compared case-sensitively.
        /// </summary>
        private IDictionary<string, MsixRegistryTreeNode> CollectAllClasses(MsixBuildContext context)
        {
            return ClassesKeys.Select(classesKey => context.RegistryContext.FindNode(classesKey))
                        .Where(node => node != null && node.Children.IsNotEmpty())
                        .SelectMany(node => node.Children)
                        .GroupBy(node => node.SubKey)
                        .Select(nodeLookup => nodeLookup.Last())
                        .ToDictionary(node => node.SubKey, node => node);
        }

        /// <summary>
        /// With isExecutableWithArgs the command is split into arguments. Each non-empty argument
        /// is tried in order after environment expansion and conversion to a package path, so a
        /// packaged executable passed as an argument can match when the first token is not
        /// packaged. Lookup uses the dictionary's comparer, which Execute makes case-insensitive.
        /// Returns null when nothing matches.
        /// </summary>
        private CT_ApplicationsApplication FindExecutableApplication(MsixBuildContext context,
            IDictionary<string, CT_ApplicationsApplication> executablesInPackage, string value, bool isExecutableWithArgs = false)
        {
            List<string> commandLine = new List<string>();
            if (isExecutableWithArgs)
            {
                commandLine.AddRange(CommandLineToArg.Convert(value));
            }
            else
            {
                commandLine.Add(value);
            }

            return commandLine
                .Where(arg => arg.IsNotEmpty())
                .Select(arg => Environment.ExpandEnvironmentVariables(arg))
                .Select(arg => context.PathConverter.ConvertPathToMsixPath(arg))
                .Where(arg => executablesInPackage.ContainsKey(arg))
                .Select(arg => executablesInPackage[arg])
                .FirstOrDefault();
        }

        /// <summary>
        /// Joins keys with single backslashes. Each key is appended and followed by a backslash
        /// unless it already ends with one, so ("A\", "B") builds "A\B\" before RemoveLast is
        /// applied.
        /// </summary>
        private string CombineKey(params string[] keys)
        {
            string result = string.Empty;
            foreach (string key in keys)
            {
                result += key;
                if (!result.EndsWith("\\"))
                {
                    result += "\\";
                }
            }
            return result.RemoveLast();
        }

        /// <summary>
        /// Keeps top-level Classes subkeys that start with a dot and have no ShellNew subkey, and
        /// maps each to the ProgId node it resolves to. Extensions that resolve to no known ProgId
        /// are left out.
        /// </summary>
        private IDictionary<string, MsixRegistryTreeNode> CollectFileAssociationsInClasses(MsixBuildContext context, IDictionary<string, MsixRegistryTreeNode> classes)
        {
            Dictionary<string, MsixRegistryTreeNode> classesAndProgIds = new Dictionary<string, MsixRegistryTreeNode>();
            classes.Values.Where(@class => @class.SubKey.StartsWith("."))
                   .Where(@class => context.RegistryContext.FindNode(CombineKey(@class.Key, ShellNewSubKey)) == null)
                   .ForEach(@class =>
                   {
                       MsixRegistryTreeNode progIdNode = FindProgIdForClassesExtension(context, @class, classes);
                       if (progIdNode != null)
                       {
                           classesAndProgIds[@class.SubKey] = progIdNode;
                       }
                   });

            return classesAndProgIds;
        }

        /// <summary>
        /// Tries two lookups in order: the extension key's default value as a ProgId name, then the
        /// first value name under OpenWithProgIds. A default value naming a ProgId absent from
        /// classes falls through to the second lookup.
        /// </summary>
        private MsixRegistryTreeNode FindProgIdForClassesExtension(MsixBuildContext context,
            MsixRegistryTreeNode extNode, IDictionary<string, MsixRegistryTreeNode> classes)
        {
            Registry defaultValue = extNode.FindRegValueByName();
            if (defaultValue != null && defaultValue.Value.IsNotEmpty())
            {
                if (classes.TryGetValue(defaultValue.Value.ToString(), out MsixRegistryTreeNode progId))
                {
                    return progId;
                }
            }

            MsixRegistryTreeNode openWithNode = context.RegistryContext.FindNode(Path.Combine(extNode.Key, OpenWithProgIdsSubKey));
            if (openWithNode == null)
            {
                return null;
            }

            // Only the first value is used; any other ProgIds listed under OpenWithProgIds are
            // ignored.
            Registry openWithProgId = openWithNode.Items.IsNotEmpty() ? openWithNode.Items.ElementAt(0) : null;
            if (openWithProgId == null || openWithProgId.Name.IsEmpty())
            {
                return null;
            }

            if (!classes.TryGetValue(openWithProgId.Name.ToString(), out MsixRegistryTreeNode progIdNode))
            {
                return null;
            }

            return progIdNode;
        }

        /// <summary>
        /// Walks the whole tree under HKLM\SOFTWARE\Clients and reads any subkey named
        /// FileAssociations (any case) at any depth. Each value is read as extension name to ProgId
        /// name and kept only when that ProgId is a known Classes key. A later value for the same
        /// extension replaces an earlier one.
        /// </summary>
        private IDictionary<string, MsixRegistryTreeNode> CollectFileAssociationsInClients(MsixBuildContext context, IDictionary<string, MsixRegistryTreeNode> classes)
        {
            Dictionary<string, MsixRegistryTreeNode> result = new Dictionary<string, MsixRegistryTreeNode>();
            MsixRegistryTreeNode clientsNode = context.RegistryContext.FindNode(ClientsKey);
            if (clientsNode == null)
            {
                return result;
            }

            clientsNode.WalkTreeDownWithAction((node) =>
            {
                if (FileAssociationsSubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (Registry reg in node.Items)
                    {
                        string extension = reg.Name;
                        string progId = reg.Value?.ToString();
                        if (!extension.IsEmpty() && !progId.IsEmpty() && classes.TryGetValue(progId, out MsixRegistryTreeNode progIdNode))
                        {
                            result[extension] = progIdNode;
                        }
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Adds a leading dot only when missing: "txt" becomes ".txt", ".txt" is unchanged, and
        /// case is kept.
        /// </summary>
        private string FormatFileTypeKey(string fileType)
        {
            if (!fileType.StartsWith("."))
            {
                fileType = "." + fileType;
            }

            return fileType;
        }

        /// <summary>
        /// Collects, per extension, each verb newly added to an application, then settles
        /// extensions claimed by more than one application.
        /// </summary>
        private class CrossAppAssociationProcessor
        {
            private readonly MultiMap<string, CrossAppAssociationItem> _registredVerbs =
                new MultiMap<string, CrossAppAssociationItem>();

            /// <summary>
            /// The key is the dotted extension used in AddToManifest. Process reads the items back
            /// as one collection per extension.
            /// </summary>
            internal void Register(string fileAssociation, CT_ApplicationsApplication app, Extension8 extension, 
                SupportedVerbs supportedVerbs, CT_Verb1 verb)
            {
                _registredVerbs.Put(fileAssociation, new CrossAppAssociationItem
                {
                    App = app,
                    SupportedVerbs = supportedVerbs,
                    Extension = extension,
                    Verb = verb
                });
            }

            /// <summary>
            /// For each extension with items from at least two applications, one application is
            /// kept. Groups with a verb whose id is "open" (any case) rank first, then the group
            /// with more registered verbs. OrderByDescending is stable, so ties go to the first
            /// application registered. Every other application loses its Extension8 entries for
            /// that extension: if A registered "open" and B registered "edit" and "print", A keeps
            /// ".txt" and B's entry is removed.
            /// </summary>
            internal void Process()
            {
                foreach (KeyValuePair<string, ICollection<CrossAppAssociationItem>> pair in _registredVerbs)
                {
                    List<IGrouping<CT_ApplicationsApplication, CrossAppAssociationItem>> groupedItemsPerApps =
                        pair.Value.GroupBy(caaValue => caaValue.App).ToList();

                    // An extension owned by a single application needs no change.
                    if (groupedItemsPerApps.Count < 2)
                    {
                        continue;
                    }

                    CrossAppAssociationItem targetAppForAllVerbs =
                            groupedItemsPerApps
                                .OrderByDescending(caaGroup => caaGroup.Where(caaValue => "open".Equals(caaValue.Verb.Id, StringComparison.OrdinalIgnoreCase))
                                                                        .IsNotEmpty()
                                )
                                .ThenByDescending(caaGroup => caaGroup.Count())
                                .FirstOrDefault()
                                ?.FirstOrDefault();

                    if (targetAppForAllVerbs == null)
                    {
                        return;
                    }

                    groupedItemsPerApps.Where(moveFromGroup => targetAppForAllVerbs.App != moveFromGroup.Key)
                        .ForEach(moveFromGroup =>
                        {
                            // Removal matches the stored Extension8 instance, the same object
                            // AddToManifest placed in that application's Items.
                            List<object> extensionsOnSource = moveFromGroup.Key.Extensions.Items.ToList();
                            moveFromGroup.ForEach(moveFrom =>
                            {
                                extensionsOnSource.Remove(moveFrom.Extension);
                            });
                            moveFromGroup.Key.Extensions.Items = extensionsOnSource.ToArray();
                        });
                }
            }
        }

        /// <summary>
        /// One registered verb: the application, its Extension8 and SupportedVerbs, and the verb.
        /// Process uses App, Extension and Verb.Id.
        /// </summary>
        private class CrossAppAssociationItem
        {
            public CT_ApplicationsApplication App { get; set; }
            public Extension8 Extension { get; set; }
            public SupportedVerbs SupportedVerbs { get; set; }
            public CT_Verb1 Verb { get; set; }
        }
    }
}
