/*
 * Maps XAML type names and CLR types to IXamlType objects, and member long names to IXamlMember
 * objects, caching each answer it finds. A type lookup first checks its cache. On a miss it finds
 * the entry's index in two parallel 114-entry tables, which InitTypeTables fills on first use, and
 * passes that index to CreateXamlType. If nothing local matches, or the local match is a non-local
 * return-type stub, it asks CheckOtherMetadataProvidersForType or
 * CheckOtherMetadataProvidersForName instead. A found type is stored in both the name cache and
 * the type cache under one lock, so either lookup path later returns the same object. Each
 * Activate_ method constructs an instance of the type at the table index in its name.
 */
namespace MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2406")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Type names in the same order as _typeNameTable's partner, _typeTable. It stays null
        /// until the first lookup calls InitTypeTables. Primitives use short names such as
        /// "Boolean" and "Int32", and generics use backtick arity forms such as
        /// "IList`1&lt;Object&gt;", so a name only matches when written exactly that way.
        /// </summary>
        private string[] _typeNameTable = null;
        /// <summary>
        /// Parallel to _typeNameTable: the Type at index i is the type named at index i, so an
        /// index found through either lookup identifies the same entry. It stays null until
        /// InitTypeTables runs.
        /// </summary>
        private global::System.Type[] _typeTable = null;
        /// <summary>
        /// Holds further IXamlMetadataProvider instances; none of the methods here read or write
        /// this field directly.
        /// </summary>
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;

        /// <summary>
        /// Resolves a CLR Type. A cache hit returns at once; otherwise the local table is tried,
        /// then other providers. A null result is never cached, so an unknown type repeats the
        /// linear scan and the provider query on every call. The method returns null when no source
        /// knows the type.
        /// </summary>
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType result;
            // We lock the whole function because we may update multiple caches, and reads from the 
            // cache happen in two or more steps.
            lock (_xamlTypeCacheByType)
            {
                // Start by checking the cache
                if (_xamlTypeCacheByType.TryGetValue(type, out result))
                    return result;

                // Does a linear scan of _typeTable by Type equality, and the first call also
                // builds both tables. Example: typeof(bool) gives 3, while typeof(long) gives -1
                // because it has no entry.
                int typeIndex = LookupTypeIndexByType(type);
                // -1 means the type is absent from the local table; in that case CreateXamlType is
                // skipped and result keeps the value left by the cache miss.
                if (typeIndex != -1)
                {
                    // CreateXamlType receives the shared table index, so the name path and the
                    // type path ask for the same entry number.
                    result = CreateXamlType(typeIndex);
                }

                // The as cast gives null when result is null or is not a XamlUserType, so only
                // XamlUserType results can meet the stub test in the next condition.
                global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType userType = result as global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType;
                // Two cases reach other providers: no local match, or a local match that is a
                // XamlUserType flagged IsReturnTypeStub and not IsLocalType. A local non-stub
                // entry, or a stub that IsLocalType, is used without consulting them.
                if (result == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    // Our local type system doesn't know this type, so see if any of our other type systems
                    // recognize it
                    global::Microsoft.UI.Xaml.Markup.IXamlType otherResult = CheckOtherMetadataProvidersForType(type);
                    // Traced cases: result null and otherResult non-null, so otherResult is taken
                    // whether or not it is constructible. result a stub and otherResult
                    // constructible, so otherResult replaces it. result a stub and otherResult not
                    // constructible, so the stub is kept. otherResult null, so result is
                    // unchanged.
                    if (otherResult != null && (otherResult.IsConstructible || result == null))
                        result = otherResult;
                }

                // Add the type to the cache using both "name" and "type" lookups, so that we can find the type
                // faster next time and also so that we return the same object for multiple requests of the same
                // type.
                if (result != null)
                {
                    // The keys come from the result itself rather than the argument, so a later
                    // GetXamlTypeByName with this FullName hits this entry. Both caches are
                    // written inside the one lock, so a reader holding that lock never sees one
                    // cache updated without the other.
                    _xamlTypeCacheByName.Add(result.FullName, result);
                    // Keyed by result.UnderlyingType; later calls whose Type equals this key
                    // return from the early TryGetValue.
                    _xamlTypeCacheByType.Add(result.UnderlyingType, result);
                }
            }
            // Null here means neither the local tables nor any other provider resolved the type.
            return result;
        }

        /// <summary>
        /// Follows the same flow as GetXamlTypeByType, but it is keyed by the XAML name string and
        /// uses _typeNameTable for the local lookup. It locks _xamlTypeCacheByType as well, so name
        /// and type lookups are serialized against each other.
        /// </summary>
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            // A null or empty name returns null before the lock is taken and is never cached.
            if (string.IsNullOrEmpty(typeName))
                return null;

            global::Microsoft.UI.Xaml.Markup.IXamlType result;
            // We lock the whole function because we may update multiple caches, and reads from the 
            // cache happen in two or more steps.
            lock (_xamlTypeCacheByType)
            {
                // Start by checking the cache
                if (_xamlTypeCacheByName.TryGetValue(typeName, out result))
                    return result;

                // Matches names exactly, using a case-sensitive ordinal comparison. "Boolean"
                // gives 3, but "System.Boolean" or "boolean" gives -1, because the table stores
                // the short form and the comparison is case-sensitive.
                int typeIndex = LookupTypeIndexByName(typeName);
                // -1 skips local creation, so only other providers can still supply the type.
                if (typeIndex != -1)
                {
                    // The same index numbering as _typeTable, so this builds the same entry the
                    // type path would build for the matching Type.
                    result = CreateXamlType(typeIndex);
                }

                global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType userType = result as global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType;
                // Uses the same fallback test as the type path: a missing entry or a non-local
                // return-type stub sends the name to other providers.
                if (result == null || (userType != null && userType.IsReturnTypeStub && !userType.IsLocalType))
                {
                    // Our local type system doesn't know this type, so see if any of our other type systems
                    // recognize it
                    global::Microsoft.UI.Xaml.Markup.IXamlType otherResult = CheckOtherMetadataProvidersForName(typeName);
                    // Uses the same replacement rule as the type path: a constructible outside
                    // answer replaces a stub, and any outside answer replaces null.
                    if (otherResult != null && (otherResult.IsConstructible || result == null))
                        result = otherResult;
                }

                // Add the type to the cache using both "name" and "type" lookups, so that we can find the type
                // faster next time and also so that we return the same object for multiple requests of the same
                // type.
                if (result != null)
                {
                    _xamlTypeCacheByName.Add(result.FullName, result);
                    // Also cached under result.UnderlyingType, so a later GetXamlTypeByType with
                    // that Type returns this same object.
                    _xamlTypeCacheByType.Add(result.UnderlyingType, result);
                }
            }
            // Null when no source resolved the name.
            return result;
        }

        /// <summary>
        /// Returns the member for a long name. On the first request it creates the member through
        /// CreateXamlMember and caches it, and null or empty names return null. A null from
        /// CreateXamlMember is not cached, so the same name is retried on the next call.
        /// </summary>
        public global::Microsoft.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
                return null;

            global::Microsoft.UI.Xaml.Markup.IXamlMember result;
            // Locks _xamlMembers rather than the type-cache lock, so member lookups serialize only
            // with other member lookups.
            lock (_xamlMembers)
            {
                // Repeat requests for one long name return the same IXamlMember object.
                if (_xamlMembers.TryGetValue(longMemberName, out result))
                    return result;

                // Reached only on a cache miss; whatever this returns for a given name is what
                // later callers share once it is cached.
                result = CreateXamlMember(longMemberName);
                if (result != null)
                    _xamlMembers.Add(longMemberName, result);
            }
            return result;
        }

        /// <summary>
        /// Fills both tables with 114 entries each, where index i of _typeNameTable names the Type
        /// stored at index i of _typeTable. Both arrays are assigned in one call, so after either
        /// lookup triggers it, neither table is null. Adding or moving an entry means writing both
        /// arrays at the same index and keeping the array sizes equal, or the two lookups would
        /// disagree about which entry an index means.
        /// </summary>
        private void InitTypeTables()
        {
            // The size equals the entry count, so indices run from 0 to 113.
            _typeNameTable = new string[114];
            _typeNameTable[0] = "Microsoft.UI.Xaml.Controls.XamlControlsResources";
            _typeNameTable[1] = "Microsoft.UI.Xaml.ResourceDictionary";
            // Object, Boolean, String, Double and Int32 appear under short names rather than
            // System-qualified ones; their partner entries are typeof(object), bool, string,
            // double and int.
            _typeNameTable[2] = "Object";
            _typeNameTable[3] = "Boolean";
            _typeNameTable[4] = "CommunityToolkit.WinUI.Converters.BoolToVisibilityConverter";
            _typeNameTable[5] = "CommunityToolkit.WinUI.Converters.BoolToObjectConverter";
            _typeNameTable[6] = "Microsoft.UI.Xaml.DependencyObject";
            _typeNameTable[7] = "MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter";
            _typeNameTable[8] = "Microsoft.UI.Xaml.Visibility";
            _typeNameTable[9] = "MasterWrapper.UI.ViewModelLocator";
            _typeNameTable[10] = "CommunityToolkit.WinUI.Controls.SettingsExpander";
            _typeNameTable[11] = "Microsoft.UI.Xaml.Controls.Control";
            _typeNameTable[12] = "Microsoft.UI.Xaml.Controls.IconElement";
            // A one-argument generic is written with the `1 arity suffix and its argument name in
            // angle brackets. Index 13 pairs with typeof(IList<object>) at the same index in
            // _typeTable.
            _typeNameTable[13] = "System.Collections.Generic.IList`1<Object>";
            _typeNameTable[14] = "Microsoft.UI.Xaml.Controls.StyleSelector";
            _typeNameTable[15] = "Microsoft.UI.Xaml.UIElement";
            _typeNameTable[16] = "CommunityToolkit.WinUI.Controls.SettingsCard";
            _typeNameTable[17] = "Microsoft.UI.Xaml.Controls.Primitives.ButtonBase";
            _typeNameTable[18] = "Microsoft.UI.Xaml.Controls.ContentControl";
            _typeNameTable[19] = "String";
            _typeNameTable[20] = "CommunityToolkit.WinUI.Controls.ContentAlignment";
            _typeNameTable[21] = "System.Enum";
            _typeNameTable[22] = "System.ValueType";
            _typeNameTable[23] = "MasterWrapper.UI.Controls.SettingsCardTextBox";
            _typeNameTable[24] = "Microsoft.UI.Xaml.Controls.NumberBox";
            _typeNameTable[25] = "Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode";
            _typeNameTable[26] = "Double";
            _typeNameTable[27] = "Microsoft.UI.Xaml.DataTemplate";
            _typeNameTable[28] = "Windows.Globalization.NumberFormatting.INumberFormatter2";
            _typeNameTable[29] = "Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase";
            _typeNameTable[30] = "Microsoft.UI.Xaml.Media.SolidColorBrush";
            _typeNameTable[31] = "Microsoft.UI.Xaml.TextReadingOrder";
            _typeNameTable[32] = "Microsoft.UI.Xaml.Controls.NumberBoxValidationMode";
            _typeNameTable[33] = "MasterWrapper.UI.Config.ConfigPage";
            _typeNameTable[34] = "Microsoft.UI.Xaml.Controls.Page";
            _typeNameTable[35] = "Microsoft.UI.Xaml.Controls.UserControl";
            _typeNameTable[36] = "MasterWrapper.UI.Converters.EmptyValueAsDashConverter";
            _typeNameTable[37] = "MasterWrapper.UI.Controls.DataDisplayControl";
            _typeNameTable[38] = "MasterWrapper.UI.Helpers.ColumnSharedSizeHelper";
            // A two-argument generic uses `2, with both argument names separated by ", " inside
            // the brackets.
            _typeNameTable[39] = "System.Collections.Generic.Dictionary`2<String, MasterWrapper.UI.Helpers.ColumnSharedSizeGroup>";
            _typeNameTable[40] = "MasterWrapper.UI.Helpers.ColumnSharedSizeGroup";
            _typeNameTable[41] = "MasterWrapper.UI.Controls.ReadOnlyTextBox";
            _typeNameTable[42] = "Microsoft.UI.Xaml.Controls.TextBox";
            _typeNameTable[43] = "MasterWrapper.UI.Controls.SettingsCardTextBoxEditingDialog";
            _typeNameTable[44] = "MasterWrapper.UI.ScriptEditor.WebView2RequiredDialog";
            _typeNameTable[45] = "MasterWrapper.UI.General.EditGeneralInfoDialog";
            _typeNameTable[46] = "MasterWrapper.UI.Settings.ActivateLicenseDialog";
            _typeNameTable[47] = "MasterWrapper.UI.Dialogs.DialogHelper";
            _typeNameTable[48] = "System.Windows.Input.ICommand";
            _typeNameTable[49] = "MasterWrapper.UI.DragAndDrop.DropFilesHelper";
            _typeNameTable[50] = "MasterWrapper.UI.General.GeneralPage";
            _typeNameTable[51] = "Microsoft.Xaml.Interactivity.Interaction";
            _typeNameTable[52] = "Microsoft.Xaml.Interactivity.BehaviorCollection";
            _typeNameTable[53] = "Microsoft.UI.Xaml.DependencyObjectCollection";
            _typeNameTable[54] = "MasterWrapper.UI.Behaviors.ScrollParentWhenHoldingControlBehavior";
            // A closed generic behavior type; index 56 holds its non-generic Behavior counterpart
            // as a separate entry.
            _typeNameTable[55] = "Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>";
            _typeNameTable[56] = "Microsoft.Xaml.Interactivity.Behavior";
            _typeNameTable[57] = "MasterWrapper.UI.MainActions.MainActionView";
            _typeNameTable[58] = "Microsoft.UI.Xaml.Controls.ImageIcon";
            _typeNameTable[59] = "Microsoft.UI.Xaml.Media.ImageSource";
            _typeNameTable[60] = "MasterWrapper.UI.MainActions.MainActionsPage";
            _typeNameTable[61] = "MasterWrapper.UI.ScriptEditor.ScriptEditor";
            _typeNameTable[62] = "Microsoft.UI.Xaml.Controls.WebView2";
            _typeNameTable[63] = "Microsoft.UI.Xaml.FrameworkElement";
            _typeNameTable[64] = "Windows.UI.Color";
            _typeNameTable[65] = "Microsoft.Web.WebView2.Core.CoreWebView2";
            _typeNameTable[66] = "System.Uri";
            _typeNameTable[67] = "Microsoft.UI.Xaml.Thickness";
            _typeNameTable[68] = "MasterWrapper.UI.MainMenu.MainMenuContentPaddingConverter";
            _typeNameTable[69] = "MasterWrapper.UI.MainMenu.MainMenuPageItemSelector";
            _typeNameTable[70] = "Microsoft.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[71] = "Microsoft.UI.Xaml.Controls.NavigationViewItem";
            _typeNameTable[72] = "Microsoft.UI.Xaml.Controls.NavigationViewItemBase";
            _typeNameTable[73] = "Microsoft.UI.Xaml.Controls.InfoBadge";
            _typeNameTable[74] = "Microsoft.UI.Xaml.Controls.NavigationViewItemSeparator";
            _typeNameTable[75] = "Microsoft.UI.Xaml.Controls.NavigationView";
            _typeNameTable[76] = "Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible";
            _typeNameTable[77] = "Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode";
            _typeNameTable[78] = "Microsoft.UI.Xaml.Controls.AutoSuggestBox";
            _typeNameTable[79] = "Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode";
            _typeNameTable[80] = "Microsoft.UI.Xaml.Style";
            _typeNameTable[81] = "Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode";
            _typeNameTable[82] = "Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus";
            _typeNameTable[83] = "Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled";
            _typeNameTable[84] = "Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings";
            _typeNameTable[85] = "MasterWrapper.UI.MainMenu.MainMenuPage";
            _typeNameTable[86] = "Microsoft.UI.Xaml.Media.MicaBackdrop";
            _typeNameTable[87] = "Microsoft.UI.Xaml.Media.SystemBackdrop";
            _typeNameTable[88] = "Microsoft.UI.Composition.SystemBackdrops.MicaKind";
            _typeNameTable[89] = "MasterWrapper.UI.TitleBar.TitleBarView";
            _typeNameTable[90] = "MasterWrapper.UI.MainWindow";
            _typeNameTable[91] = "Microsoft.UI.Xaml.Window";
            _typeNameTable[92] = "MasterWrapper.UI.PostActions.PostActionView";
            _typeNameTable[93] = "MasterWrapper.UI.PostActions.PostActionsPage";
            _typeNameTable[94] = "MasterWrapper.UI.Converters.StringFormatConverter";
            _typeNameTable[95] = "MasterWrapper.UI.PreActions.PreActionView";
            _typeNameTable[96] = "MasterWrapper.UI.PreActions.PreActionsPage";
            _typeNameTable[97] = "MasterWrapper.UI.PreActions.AllowDeferVisibilityConverter";
            _typeNameTable[98] = "MasterWrapper.UI.Converters.EnumToDisplayNameConverter";
            _typeNameTable[99] = "MasterWrapper.UI.ScriptEditor.ScriptEditorPage";
            _typeNameTable[100] = "MasterWrapper.UI.Settings.AboutAppView";
            _typeNameTable[101] = "MasterWrapper.UI.Validation.ValidatedControl";
            _typeNameTable[102] = "MasterWrapper.UI.Settings.SettingsPage";
            _typeNameTable[103] = "MasterWrapper.UI.Startup.StartupPage";
            _typeNameTable[104] = "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior";
            _typeNameTable[105] = "Microsoft.Xaml.Interactivity.Trigger";
            _typeNameTable[106] = "Microsoft.Xaml.Interactivity.ActionCollection";
            _typeNameTable[107] = "Microsoft.Xaml.Interactions.Core.InvokeCommandAction";
            _typeNameTable[108] = "Microsoft.UI.Xaml.Data.IValueConverter";
            _typeNameTable[109] = "Microsoft.UI.Xaml.Controls.DropDownButton";
            _typeNameTable[110] = "Microsoft.UI.Xaml.Controls.Button";
            _typeNameTable[111] = "Microsoft.UI.Xaml.Controls.TreeViewNode";
            _typeNameTable[112] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>";
            _typeNameTable[113] = "Int32";

            // Same length as _typeNameTable, so an index found in one table is valid in the other.
            _typeTable = new global::System.Type[114];
            _typeTable[0] = typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources);
            _typeTable[1] = typeof(global::Microsoft.UI.Xaml.ResourceDictionary);
            _typeTable[2] = typeof(global::System.Object);
            // The C# keywords bool, string, double and int denote the same Type objects as
            // System.Boolean, System.String, System.Double and System.Int32. They match the short
            // names at indices 3, 19, 26 and 113.
            _typeTable[3] = typeof(bool);
            _typeTable[4] = typeof(global::CommunityToolkit.WinUI.Converters.BoolToVisibilityConverter);
            _typeTable[5] = typeof(global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter);
            _typeTable[6] = typeof(global::Microsoft.UI.Xaml.DependencyObject);
            _typeTable[7] = typeof(global::MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter);
            _typeTable[8] = typeof(global::Microsoft.UI.Xaml.Visibility);
            _typeTable[9] = typeof(global::MasterWrapper.UI.ViewModelLocator);
            _typeTable[10] = typeof(global::CommunityToolkit.WinUI.Controls.SettingsExpander);
            _typeTable[11] = typeof(global::Microsoft.UI.Xaml.Controls.Control);
            _typeTable[12] = typeof(global::Microsoft.UI.Xaml.Controls.IconElement);
            // A closed constructed generic. IList<string> would not match this entry, because Type
            // equality compares the full construction, including type arguments.
            _typeTable[13] = typeof(global::System.Collections.Generic.IList<object>);
            _typeTable[14] = typeof(global::Microsoft.UI.Xaml.Controls.StyleSelector);
            _typeTable[15] = typeof(global::Microsoft.UI.Xaml.UIElement);
            _typeTable[16] = typeof(global::CommunityToolkit.WinUI.Controls.SettingsCard);
            _typeTable[17] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase);
            _typeTable[18] = typeof(global::Microsoft.UI.Xaml.Controls.ContentControl);
            _typeTable[19] = typeof(string);
            _typeTable[20] = typeof(global::CommunityToolkit.WinUI.Controls.ContentAlignment);
            _typeTable[21] = typeof(global::System.Enum);
            _typeTable[22] = typeof(global::System.ValueType);
            _typeTable[23] = typeof(global::MasterWrapper.UI.Controls.SettingsCardTextBox);
            _typeTable[24] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBox);
            _typeTable[25] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode);
            _typeTable[26] = typeof(double);
            _typeTable[27] = typeof(global::Microsoft.UI.Xaml.DataTemplate);
            _typeTable[28] = typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2);
            _typeTable[29] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase);
            _typeTable[30] = typeof(global::Microsoft.UI.Xaml.Media.SolidColorBrush);
            _typeTable[31] = typeof(global::Microsoft.UI.Xaml.TextReadingOrder);
            _typeTable[32] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode);
            _typeTable[33] = typeof(global::MasterWrapper.UI.Config.ConfigPage);
            _typeTable[34] = typeof(global::Microsoft.UI.Xaml.Controls.Page);
            _typeTable[35] = typeof(global::Microsoft.UI.Xaml.Controls.UserControl);
            _typeTable[36] = typeof(global::MasterWrapper.UI.Converters.EmptyValueAsDashConverter);
            _typeTable[37] = typeof(global::MasterWrapper.UI.Controls.DataDisplayControl);
            _typeTable[38] = typeof(global::MasterWrapper.UI.Helpers.ColumnSharedSizeHelper);
            _typeTable[39] = typeof(global::System.Collections.Generic.Dictionary<string, global::MasterWrapper.UI.Helpers.ColumnSharedSizeGroup>);
            _typeTable[40] = typeof(global::MasterWrapper.UI.Helpers.ColumnSharedSizeGroup);
            _typeTable[41] = typeof(global::MasterWrapper.UI.Controls.ReadOnlyTextBox);
            _typeTable[42] = typeof(global::Microsoft.UI.Xaml.Controls.TextBox);
            _typeTable[43] = typeof(global::MasterWrapper.UI.Controls.SettingsCardTextBoxEditingDialog);
            _typeTable[44] = typeof(global::MasterWrapper.UI.ScriptEditor.WebView2RequiredDialog);
            _typeTable[45] = typeof(global::MasterWrapper.UI.General.EditGeneralInfoDialog);
            _typeTable[46] = typeof(global::MasterWrapper.UI.Settings.ActivateLicenseDialog);
            _typeTable[47] = typeof(global::MasterWrapper.UI.Dialogs.DialogHelper);
            _typeTable[48] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[49] = typeof(global::MasterWrapper.UI.DragAndDrop.DropFilesHelper);
            _typeTable[50] = typeof(global::MasterWrapper.UI.General.GeneralPage);
            _typeTable[51] = typeof(global::Microsoft.Xaml.Interactivity.Interaction);
            _typeTable[52] = typeof(global::Microsoft.Xaml.Interactivity.BehaviorCollection);
            _typeTable[53] = typeof(global::Microsoft.UI.Xaml.DependencyObjectCollection);
            _typeTable[54] = typeof(global::MasterWrapper.UI.Behaviors.ScrollParentWhenHoldingControlBehavior);
            _typeTable[55] = typeof(global::Microsoft.Xaml.Interactivity.Behavior<global::Microsoft.UI.Xaml.UIElement>);
            _typeTable[56] = typeof(global::Microsoft.Xaml.Interactivity.Behavior);
            _typeTable[57] = typeof(global::MasterWrapper.UI.MainActions.MainActionView);
            _typeTable[58] = typeof(global::Microsoft.UI.Xaml.Controls.ImageIcon);
            _typeTable[59] = typeof(global::Microsoft.UI.Xaml.Media.ImageSource);
            _typeTable[60] = typeof(global::MasterWrapper.UI.MainActions.MainActionsPage);
            _typeTable[61] = typeof(global::MasterWrapper.UI.ScriptEditor.ScriptEditor);
            _typeTable[62] = typeof(global::Microsoft.UI.Xaml.Controls.WebView2);
            _typeTable[63] = typeof(global::Microsoft.UI.Xaml.FrameworkElement);
            _typeTable[64] = typeof(global::Windows.UI.Color);
            _typeTable[65] = typeof(global::Microsoft.Web.WebView2.Core.CoreWebView2);
            _typeTable[66] = typeof(global::System.Uri);
            _typeTable[67] = typeof(global::Microsoft.UI.Xaml.Thickness);
            _typeTable[68] = typeof(global::MasterWrapper.UI.MainMenu.MainMenuContentPaddingConverter);
            _typeTable[69] = typeof(global::MasterWrapper.UI.MainMenu.MainMenuPageItemSelector);
            _typeTable[70] = typeof(global::Microsoft.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[71] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewItem);
            _typeTable[72] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase);
            _typeTable[73] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBadge);
            _typeTable[74] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewItemSeparator);
            _typeTable[75] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationView);
            _typeTable[76] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible);
            _typeTable[77] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode);
            _typeTable[78] = typeof(global::Microsoft.UI.Xaml.Controls.AutoSuggestBox);
            _typeTable[79] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode);
            _typeTable[80] = typeof(global::Microsoft.UI.Xaml.Style);
            _typeTable[81] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode);
            _typeTable[82] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus);
            _typeTable[83] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled);
            _typeTable[84] = typeof(global::Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings);
            _typeTable[85] = typeof(global::MasterWrapper.UI.MainMenu.MainMenuPage);
            _typeTable[86] = typeof(global::Microsoft.UI.Xaml.Media.MicaBackdrop);
            _typeTable[87] = typeof(global::Microsoft.UI.Xaml.Media.SystemBackdrop);
            _typeTable[88] = typeof(global::Microsoft.UI.Composition.SystemBackdrops.MicaKind);
            _typeTable[89] = typeof(global::MasterWrapper.UI.TitleBar.TitleBarView);
            _typeTable[90] = typeof(global::MasterWrapper.UI.MainWindow);
            _typeTable[91] = typeof(global::Microsoft.UI.Xaml.Window);
            _typeTable[92] = typeof(global::MasterWrapper.UI.PostActions.PostActionView);
            _typeTable[93] = typeof(global::MasterWrapper.UI.PostActions.PostActionsPage);
            _typeTable[94] = typeof(global::MasterWrapper.UI.Converters.StringFormatConverter);
            _typeTable[95] = typeof(global::MasterWrapper.UI.PreActions.PreActionView);
            _typeTable[96] = typeof(global::MasterWrapper.UI.PreActions.PreActionsPage);
            _typeTable[97] = typeof(global::MasterWrapper.UI.PreActions.AllowDeferVisibilityConverter);
            _typeTable[98] = typeof(global::MasterWrapper.UI.Converters.EnumToDisplayNameConverter);
            _typeTable[99] = typeof(global::MasterWrapper.UI.ScriptEditor.ScriptEditorPage);
            _typeTable[100] = typeof(global::MasterWrapper.UI.Settings.AboutAppView);
            _typeTable[101] = typeof(global::MasterWrapper.UI.Validation.ValidatedControl);
            _typeTable[102] = typeof(global::MasterWrapper.UI.Settings.SettingsPage);
            _typeTable[103] = typeof(global::MasterWrapper.UI.Startup.StartupPage);
            _typeTable[104] = typeof(global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior);
            _typeTable[105] = typeof(global::Microsoft.Xaml.Interactivity.Trigger);
            _typeTable[106] = typeof(global::Microsoft.Xaml.Interactivity.ActionCollection);
            _typeTable[107] = typeof(global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction);
            _typeTable[108] = typeof(global::Microsoft.UI.Xaml.Data.IValueConverter);
            _typeTable[109] = typeof(global::Microsoft.UI.Xaml.Controls.DropDownButton);
            _typeTable[110] = typeof(global::Microsoft.UI.Xaml.Controls.Button);
            _typeTable[111] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode);
            _typeTable[112] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>);
            // Last entry; index 113 pairs with "Int32".
            _typeTable[113] = typeof(int);
        }

        /// <summary>
        /// Does a linear ordinal search of _typeNameTable and returns the first matching index, or
        /// -1. A miss costs 114 comparisons.
        /// </summary>
        private int LookupTypeIndexByName(string typeName)
        {
            // Builds the tables on first use. GetXamlTypeByName calls this inside its lock, so two
            // of its callers cannot build the tables at the same time.
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            // Scans from index 0; if a name appeared twice, the lower index would win.
            for (int i = 0; i < _typeNameTable.Length; i++)
            {
                // CompareOrdinal returns 0 only for identical character sequences, with no culture
                // or case folding.
                if (0 == global::System.String.CompareOrdinal(_typeNameTable[i], typeName))
                {
                    return i;
                }
            }
            // -1 tells the caller there is no local entry, which sends the lookup to other
            // providers.
            return -1;
        }

        /// <summary>
        /// Does a linear search of _typeTable by Type equality and returns the first matching
        /// index, or -1 when the type is absent.
        /// </summary>
        private int LookupTypeIndexByType(global::System.Type type)
        {
            // Checks _typeTable, while the name lookup checks _typeNameTable. InitTypeTables sets
            // both, so whichever lookup runs first prepares both tables.
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeTable.Length; i++)
            {
                // Type equality does not match a derived type to its base entry. A subclass of
                // Button that has no entry of its own gives -1, even though Button is at index
                // 110.
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            // -1 means the Type has no local entry.
            return -1;
        }

        // Activator methods
        private object Activate_0_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources(); }
        /// <summary>
        /// Each Activate_ method's number is the table index of the type it creates: 4 is
        /// BoolToVisibilityConverter in both tables. Entries such as Object (2) or Visibility (8)
        /// have no activator in this list.
        /// </summary>
        private object Activate_4_BoolToVisibilityConverter() { return new global::CommunityToolkit.WinUI.Converters.BoolToVisibilityConverter(); }
        private object Activate_5_BoolToObjectConverter() { return new global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter(); }
        private object Activate_7_VisibilityBasedOnContentConverter() { return new global::MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter(); }
        private object Activate_9_ViewModelLocator() { return new global::MasterWrapper.UI.ViewModelLocator(); }
        private object Activate_10_SettingsExpander() { return new global::CommunityToolkit.WinUI.Controls.SettingsExpander(); }
        private object Activate_16_SettingsCard() { return new global::CommunityToolkit.WinUI.Controls.SettingsCard(); }
        private object Activate_23_SettingsCardTextBox() { return new global::MasterWrapper.UI.Controls.SettingsCardTextBox(); }
        private object Activate_24_NumberBox() { return new global::Microsoft.UI.Xaml.Controls.NumberBox(); }
        private object Activate_33_ConfigPage() { return new global::MasterWrapper.UI.Config.ConfigPage(); }
        private object Activate_36_EmptyValueAsDashConverter() { return new global::MasterWrapper.UI.Converters.EmptyValueAsDashConverter(); }
        private object Activate_37_DataDisplayControl() { return new global::MasterWrapper.UI.Controls.DataDisplayControl(); }
        /// <summary>
        /// Creates an empty Dictionary&lt;string, ColumnSharedSizeGroup&gt; for entry 39; the
        /// method name keeps only "Dictionary", without its type arguments.
        /// </summary>
        private object Activate_39_Dictionary() { return new global::System.Collections.Generic.Dictionary<string, global::MasterWrapper.UI.Helpers.ColumnSharedSizeGroup>(); }
        private object Activate_40_ColumnSharedSizeGroup() { return new global::MasterWrapper.UI.Helpers.ColumnSharedSizeGroup(); }
        private object Activate_41_ReadOnlyTextBox() { return new global::MasterWrapper.UI.Controls.ReadOnlyTextBox(); }
        private object Activate_43_SettingsCardTextBoxEditingDialog() { return new global::MasterWrapper.UI.Controls.SettingsCardTextBoxEditingDialog(); }
        private object Activate_44_WebView2RequiredDialog() { return new global::MasterWrapper.UI.ScriptEditor.WebView2RequiredDialog(); }
        private object Activate_45_EditGeneralInfoDialog() { return new global::MasterWrapper.UI.General.EditGeneralInfoDialog(); }
        private object Activate_46_ActivateLicenseDialog() { return new global::MasterWrapper.UI.Settings.ActivateLicenseDialog(); }
        private object Activate_47_DialogHelper() { return new global::MasterWrapper.UI.Dialogs.DialogHelper(); }
        private object Activate_49_DropFilesHelper() { return new global::MasterWrapper.UI.DragAndDrop.DropFilesHelper(); }
        private object Activate_50_GeneralPage() { return new global::MasterWrapper.UI.General.GeneralPage(); }
        /// <summary>
        /// Creates an empty BehaviorCollection for entry 52.
        /// </summary>
        private object Activate_52_BehaviorCollection() { return new global::Microsoft.Xaml.Interactivity.BehaviorCollection(); }
        private object Activate_54_ScrollParentWhenHoldingControlBehavior() { return new global::MasterWrapper.UI.Behaviors.ScrollParentWhenHoldingControlBehavior(); }
        private object Activate_57_MainActionView() { return new global::MasterWrapper.UI.MainActions.MainActionView(); }
        private object Activate_58_ImageIcon() { return new global::Microsoft.UI.Xaml.Controls.ImageIcon(); }
        private object Activate_60_MainActionsPage() { return new global::MasterWrapper.UI.MainActions.MainActionsPage(); }
        private object Activate_61_ScriptEditor() { return new global::MasterWrapper.UI.ScriptEditor.ScriptEditor(); }
        private object Activate_62_WebView2() { return new global::Microsoft.UI.Xaml.Controls.WebView2(); }
        private object Activate_68_MainMenuContentPaddingConverter() { return new global::MasterWrapper.UI.MainMenu.MainMenuContentPaddingConverter(); }
        private object Activate_69_MainMenuPageItemSelector() { return new global::MasterWrapper.UI.MainMenu.MainMenuPageItemSelector(); }
        private object Activate_71_NavigationViewItem() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewItem(); }
        private object Activate_73_InfoBadge() { return new global::Microsoft.UI.Xaml.Controls.InfoBadge(); }
        private object Activate_74_NavigationViewItemSeparator() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewItemSeparator(); }
        private object Activate_75_NavigationView() { return new global::Microsoft.UI.Xaml.Controls.NavigationView(); }
        /// <summary>
        /// Creates a NavigationViewTemplateSettings for entry 84.
        /// </summary>
        private object Activate_84_NavigationViewTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings(); }
        private object Activate_85_MainMenuPage() { return new global::MasterWrapper.UI.MainMenu.MainMenuPage(); }
        private object Activate_86_MicaBackdrop() { return new global::Microsoft.UI.Xaml.Media.MicaBackdrop(); }
        private object Activate_89_TitleBarView() { return new global::MasterWrapper.UI.TitleBar.TitleBarView(); }
        /// <summary>
        /// Each call returns a new MainWindow; no instance is reused across calls.
        /// </summary>
        private object Activate_90_MainWindow() { return new global::MasterWrapper.UI.MainWindow(); }
        private object Activate_92_PostActionView() { return new global::MasterWrapper.UI.PostActions.PostActionView(); }
        private object Activate_93_PostActionsPage() { return new global::MasterWrapper.UI.PostActions.PostActionsPage(); }
        private object Activate_94_StringFormatConverter() { return new global::MasterWrapper.UI.Converters.StringFormatConverter(); }
        private object Activate_95_PreActionView() { return new global::MasterWrapper.UI.PreActions.PreActionView(); }
        private object Activate_96_PreActionsPage() { return new global::MasterWrapper.UI.PreActions.PreActionsPage(); }
        private object Activate_97_AllowDeferVisibilityConverter() { return new global::MasterWrapper.UI.PreActions.AllowDeferVisibilityConverter(); }
        private object Activate_98_EnumToDisplayNameConverter() { return new global::MasterWrapper.UI.Converters.EnumToDisplayNameConverter(); }
        private object Activate_99_ScriptEditorPage() { return new global::MasterWrapper.UI.ScriptEditor.ScriptEditorPage(); }
        private object Activate_100_AboutAppView() { return new global::MasterWrapper.UI.Settings.AboutAppView(); }
        private object Activate_101_ValidatedControl() { return new global::MasterWrapper.UI.Validation.ValidatedControl(); }
        /// <summary>
        /// The last activator, for index 102, SettingsPage. Index 103 (StartupPage) and every later
        /// entry have no activator here.
        /// </summary>
        private object Activate_102_SettingsPage() { return new global::MasterWrapper.UI.Settings.SettingsPage(); }
    }
}
