#pragma warning disable 1591

namespace MasterWrapper.MasterWrapper_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2605")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal partial class XamlTypeInfoProvider
    {
        int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }

            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }

            for (int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }

            return -1;
        }

        object Activate_0_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources(); }
        object Activate_4_BoolNegationConverter() { return new global::CommunityToolkit.WinUI.Converters.BoolNegationConverter(); }
        object Activate_5_BoolToVisibilityConverter() { return new global::CommunityToolkit.WinUI.Converters.BoolToVisibilityConverter(); }
        object Activate_6_BoolToObjectConverter() { return new global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter(); }
        object Activate_8_VisibilityBasedOnContentConverter() { return new global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter(); }
        object Activate_10_ViewModelLocator() { return new global::MasterWrapper.UI.ViewModelLocator(); }
        object Activate_14_EmptyObjectToObjectConverter() { return new global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter(); }
        object Activate_15_DateFormatConverter() { return new global::SelraTix.WinUI.Commons.Converters.DateFormatConverter(); }
        object Activate_16_StringToUriConverter() { return new global::SelraTix.WinUI.Commons.Converters.StringToUriConverter(); }
        object Activate_17_EmptyValueAsDashConverter() { return new global::SelraTix.WinUI.Commons.Converters.EmptyValueAsDashConverter(); }
        object Activate_18_TabToSpacesConverter() { return new global::SelraTix.WinUI.Commons.Converters.TabToSpacesConverter(); }
        object Activate_19_StringArrayToStringConverter() { return new global::SelraTix.WinUI.Commons.Converters.StringArrayToStringConverter(); }
        object Activate_20_PowerShellScriptDisplayConverter() { return new global::MasterWrapper.UI.Converters.PowerShellScriptDisplayConverter(); }
        object Activate_21_ProgressRing() { return new global::Microsoft.UI.Xaml.Controls.ProgressRing(); }
        object Activate_24_SettingsExpander() { return new global::CommunityToolkit.WinUI.Controls.SettingsExpander(); }
        object Activate_29_Expander() { return new global::Microsoft.UI.Xaml.Controls.Expander(); }
        object Activate_36_SettingsCard() { return new global::CommunityToolkit.WinUI.Controls.SettingsCard(); }
        object Activate_40_ImageIcon() { return new global::Microsoft.UI.Xaml.Controls.ImageIcon(); }
        object Activate_42_ReadOnlyTextBox() { return new global::SelraTix.WinUI.Commons.Controls.ReadOnlyTextBox(); }
        object Activate_44_Hyperlink() { return new global::SelraTix.WinUI.Commons.Controls.Hyperlink(); }
        object Activate_47_InfoBar() { return new global::Microsoft.UI.Xaml.Controls.InfoBar(); }
        object Activate_51_InfoBarTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings(); }
        object Activate_52_BlueprintsView() { return new global::MasterWrapper.UI.Blueprints.BlueprintsView(); }
        object Activate_54_BlueprintsWindow() { return new global::MasterWrapper.UI.Blueprints.BlueprintsWindow(); }
        object Activate_56_SettingsCardTextBox() { return new global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox(); }
        object Activate_58_PowerShellHexColorStringToARGBStringConverter() { return new global::MasterWrapper.UI.Converters.PowerShellHexColorStringToARGBStringConverter(); }
        object Activate_59_NumberBox() { return new global::SelraTix.WinUI.Commons.Controls.NumberBox(); }
        object Activate_60_NumberBox() { return new global::Microsoft.UI.Xaml.Controls.NumberBox(); }
        object Activate_67_ConfigPage() { return new global::MasterWrapper.UI.Config.ConfigPage(); }
        object Activate_69_DialogHelper() { return new global::SelraTix.WinUI.Commons.Dialogs.DialogHelper(); }
        object Activate_70_EditLogPathDialog() { return new global::MasterWrapper.UI.Config.EditLogPathDialog(); }
        object Activate_71_ColorPicker() { return new global::Microsoft.UI.Xaml.Controls.ColorPicker(); }
        object Activate_78_PickColorDialog() { return new global::MasterWrapper.UI.Config.PickColorDialog(); }
        object Activate_79_ValidatedControl() { return new global::SelraTix.WinUI.Commons.Controls.ValidatedControl(); }
        object Activate_80_FileDetectionMethodDataTemplateSelector() { return new global::MasterWrapper.UI.Detection.FileDetectionMethodDataTemplateSelector(); }
        object Activate_82_EditFileDetectionRuleDialog() { return new global::MasterWrapper.UI.Detection.EditFileDetectionRuleDialog(); }
        object Activate_83_EditMsiDetectionRuleDialog() { return new global::MasterWrapper.UI.Detection.EditMsiDetectionRuleDialog(); }
        object Activate_84_RegistryDetectionMethodToVisibilityConverter() { return new global::MasterWrapper.UI.Detection.RegistryDetectionMethodToVisibilityConverter(); }
        object Activate_85_EditRegistryDetectionRuleDialog() { return new global::MasterWrapper.UI.Detection.EditRegistryDetectionRuleDialog(); }
        object Activate_86_PowerShellEditor() { return new global::MasterWrapper.UI.PowerShell.PowerShellEditor(); }
        object Activate_87_WebView2() { return new global::Microsoft.UI.Xaml.Controls.WebView2(); }
        object Activate_92_EditScriptDetectionRuleDialog() { return new global::MasterWrapper.UI.Detection.EditScriptDetectionRuleDialog(); }
        object Activate_93_MainMenuPageHelpers() { return new global::MasterWrapper.UI.MainMenu.MainMenuPageHelpers(); }
        object Activate_96_DataCard() { return new global::SelraTix.WinUI.Commons.Controls.DataCard(); }
        object Activate_97_DigitalSignaturePage() { return new global::MasterWrapper.UI.DigitalSignature.DigitalSignaturePage(); }
        object Activate_98_EditGeneralInfoDialog() { return new global::MasterWrapper.UI.General.EditGeneralInfoDialog(); }
        object Activate_99_EditInformationUrlDialog() { return new global::MasterWrapper.UI.General.EditInformationUrlDialog(); }
        object Activate_100_EditNotesDialog() { return new global::MasterWrapper.UI.General.EditNotesDialog(); }
        object Activate_101_DropFilesHelper() { return new global::MasterWrapper.UI.DragAndDrop.DropFilesHelper(); }
        object Activate_102_DetectionMethodVisibilityConverter() { return new global::MasterWrapper.UI.General.DetectionMethodVisibilityConverter(); }
        object Activate_103_EmptyOrNullStringToVisibilityConverter() { return new global::MasterWrapper.UI.Converters.EmptyOrNullStringToVisibilityConverter(); }
        object Activate_105_DropDownButton() { return new global::Microsoft.UI.Xaml.Controls.DropDownButton(); }
        object Activate_107_AppDetectionMethodDataTemplateSelector() { return new global::MasterWrapper.UI.General.AppDetectionMethodDataTemplateSelector(); }
        object Activate_108_ColumnSharedSizeHelper() { return new global::SelraTix.WinUI.Commons.Helpers.ColumnSharedSizeHelper(); }
        object Activate_109_Dictionary() { return new global::System.Collections.Generic.Dictionary<string, global::SelraTix.WinUI.Commons.Helpers.ColumnSharedSizeGroup>(); }
        object Activate_110_ColumnSharedSizeGroup() { return new global::SelraTix.WinUI.Commons.Helpers.ColumnSharedSizeGroup(); }
        object Activate_111_DataDisplayControl() { return new global::SelraTix.WinUI.Commons.Controls.DataDisplayControl(); }
        object Activate_112_GeneralPage() { return new global::MasterWrapper.UI.General.GeneralPage(); }
        object Activate_113_ProFeatureDialog() { return new global::MasterWrapper.UI.Help.ProFeatureDialog(); }
        object Activate_115_BehaviorCollection() { return new global::Microsoft.Xaml.Interactivity.BehaviorCollection(); }
        object Activate_117_ScrollParentWhenHoldingControlBehavior() { return new global::MasterWrapper.UI.Behaviors.ScrollParentWhenHoldingControlBehavior(); }
        object Activate_120_MainActionView() { return new global::MasterWrapper.UI.MainActions.MainActionView(); }
        object Activate_121_MainActionsPage() { return new global::MasterWrapper.UI.MainActions.MainActionsPage(); }
        object Activate_123_MainMenuContentPaddingConverter() { return new global::MasterWrapper.UI.MainMenu.MainMenuContentPaddingConverter(); }
        object Activate_124_MainMenuPageItemTemplateSelector() { return new global::MasterWrapper.UI.MainMenu.MainMenuPageItemTemplateSelector(); }
        object Activate_125_NavigationViewItem() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewItem(); }
        object Activate_127_InfoBadge() { return new global::Microsoft.UI.Xaml.Controls.InfoBadge(); }
        object Activate_128_NavigationViewItemSeparator() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewItemSeparator(); }
        object Activate_129_NavigationView() { return new global::Microsoft.UI.Xaml.Controls.NavigationView(); }
        object Activate_137_NavigationViewTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings(); }
        object Activate_138_BreadcrumbBar() { return new global::Microsoft.UI.Xaml.Controls.BreadcrumbBar(); }
        object Activate_139_MainMenuAuxiliaryControlsContentTemplateConverter() { return new global::MasterWrapper.UI.MainMenu.MainMenuAuxiliaryControlsContentTemplateConverter(); }
        object Activate_140_MainMenuPage() { return new global::MasterWrapper.UI.MainMenu.MainMenuPage(); }
        object Activate_141_MicaBackdrop() { return new global::Microsoft.UI.Xaml.Media.MicaBackdrop(); }
        object Activate_144_TitleBarView() { return new global::MasterWrapper.UI.TitleBar.TitleBarView(); }
        object Activate_145_MainWindow() { return new global::MasterWrapper.UI.MainWindow(); }
        object Activate_146_PostActionView() { return new global::MasterWrapper.UI.PostActions.PostActionView(); }
        object Activate_147_PostActionsPage() { return new global::MasterWrapper.UI.PostActions.PostActionsPage(); }
        object Activate_148_StringFormatConverter() { return new global::SelraTix.WinUI.Commons.Converters.StringFormatConverter(); }
        object Activate_149_PreActionView() { return new global::MasterWrapper.UI.PreActions.PreActionView(); }
        object Activate_150_PreActionsPage() { return new global::MasterWrapper.UI.PreActions.PreActionsPage(); }
        object Activate_151_AllowDeferVisibilityConverter() { return new global::MasterWrapper.UI.PreActions.AllowDeferVisibilityConverter(); }
        object Activate_152_EnumToDisplayNameConverter() { return new global::SelraTix.WinUI.Commons.Converters.EnumToDisplayNameConverter(); }
        object Activate_153_EditProcessDialog() { return new global::MasterWrapper.UI.Processes.EditProcessDialog(); }
        object Activate_154_ProcessesPage() { return new global::MasterWrapper.UI.Processes.ProcessesPage(); }
        object Activate_155_ProgressBar() { return new global::Microsoft.UI.Xaml.Controls.ProgressBar(); }
        object Activate_158_ProgressDialog() { return new global::MasterWrapper.UI.Progress.ProgressDialog(); }
        object Activate_159_ItemsRepeater() { return new global::Microsoft.UI.Xaml.Controls.ItemsRepeater(); }
        object Activate_161_ItemCollectionTransitionProvider() { return new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider(); }
        object Activate_164_PsadtDocsWindow() { return new global::MasterWrapper.UI.PsadtDocs.PsadtDocsWindow(); }
        object Activate_166_CopyButton() { return new global::SelraTix.WinUI.Commons.Controls.CopyButton(); }
        object Activate_167_PsadtFunctionPage() { return new global::MasterWrapper.UI.PsadtDocs.PsadtFunctionPage(); }
        object Activate_168_StackLayout() { return new global::Microsoft.UI.Xaml.Controls.StackLayout(); }
        object Activate_169_VirtualizingLayout() { return new global::Microsoft.UI.Xaml.Controls.VirtualizingLayout(); }
        object Activate_171_PsadtFunctionsPage() { return new global::MasterWrapper.UI.PsadtDocs.PsadtFunctionsPage(); }
        object Activate_172_ScriptEditorPage() { return new global::MasterWrapper.UI.ScriptEditor.ScriptEditorPage(); }
        object Activate_173_WebView2RequiredDialog() { return new global::MasterWrapper.UI.ScriptEditor.WebView2RequiredDialog(); }
        object Activate_174_SnippetsView() { return new global::MasterWrapper.UI.ScriptExplorer.SnippetsView(); }
        object Activate_175_BuiltInSnippetsPage() { return new global::MasterWrapper.UI.ScriptExplorer.BuiltInSnippetsPage(); }
        object Activate_176_EditSnippetDialog() { return new global::MasterWrapper.UI.ScriptExplorer.EditSnippetDialog(); }
        object Activate_177_FirewallRuleQuickActionPage() { return new global::MasterWrapper.UI.ScriptExplorer.QuickActions.FirewallRuleQuickActionPage(); }
        object Activate_178_QuickActionsPage() { return new global::MasterWrapper.UI.ScriptExplorer.QuickActions.QuickActionsPage(); }
        object Activate_179_SetADTRegistryKeyQuickActionPage() { return new global::MasterWrapper.UI.ScriptExplorer.QuickActions.SetADTRegistryKeyQuickActionPage(); }
        object Activate_180_SelectorBar() { return new global::Microsoft.UI.Xaml.Controls.SelectorBar(); }
        object Activate_182_SelectorBarItem() { return new global::Microsoft.UI.Xaml.Controls.SelectorBarItem(); }
        object Activate_183_ItemContainer() { return new global::Microsoft.UI.Xaml.Controls.ItemContainer(); }
        object Activate_184_SelectorBarSelectedIndexBehavior() { return new global::MasterWrapper.UI.Behaviors.SelectorBarSelectedIndexBehavior(); }
        object Activate_186_ScriptExplorerWindow() { return new global::MasterWrapper.UI.ScriptExplorer.ScriptExplorerWindow(); }
        object Activate_187_VisibilityBaseOnCollectionSizeConverter() { return new global::MasterWrapper.UI.Converters.VisibilityBaseOnCollectionSizeConverter(); }
        object Activate_188_UserSnippetsPage() { return new global::MasterWrapper.UI.ScriptExplorer.UserSnippetsPage(); }
        object Activate_189_AboutAppView() { return new global::MasterWrapper.UI.Settings.AboutAppView(); }
        object Activate_190_ActivateLicenseDialog() { return new global::MasterWrapper.UI.Settings.ActivateLicenseDialog(); }
        object Activate_191_EditRegistryKeyDetectionMethodDialog() { return new global::MasterWrapper.UI.Settings.EditRegistryKeyDetectionMethodDialog(); }
        object Activate_192_DetectionMethodVisibilityConverter() { return new global::MasterWrapper.UI.Settings.DetectionMethodVisibilityConverter(); }
        object Activate_193_SettingsPage() { return new global::MasterWrapper.UI.Settings.SettingsPage(); }
        object Activate_194_SplitButton() { return new global::Microsoft.UI.Xaml.Controls.SplitButton(); }
        object Activate_195_StartupPage() { return new global::MasterWrapper.UI.Startup.StartupPage(); }
        object Activate_196_TemplatePage() { return new global::MasterWrapper.UI.Templates.TemplatePage(); }
        object Activate_197_DataTriggerBehavior() { return new global::Microsoft.Xaml.Interactivity.DataTriggerBehavior(); }
        object Activate_199_ActionCollection() { return new global::Microsoft.Xaml.Interactivity.ActionCollection(); }
        object Activate_201_ChangePropertyAction() { return new global::Microsoft.Xaml.Interactivity.ChangePropertyAction(); }
        object Activate_203_TemplatesPage() { return new global::MasterWrapper.UI.Templates.TemplatesPage(); }
        object Activate_204_EventTriggerBehavior() { return new global::Microsoft.Xaml.Interactivity.EventTriggerBehavior(); }
        object Activate_205_InvokeCommandAction() { return new global::Microsoft.Xaml.Interactivity.InvokeCommandAction(); }
        object Activate_207_RemoveExeUsingCommandLineView() { return new global::MasterWrapper.UI.Upgrade.RemoveExeUsingCommandLineView(); }
        object Activate_208_RemoveMsiUsingProductCodeView() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductCodeView(); }
        object Activate_209_RemoveMsiUsingProductNameFilterDialog() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductNameFilterDialog(); }
        object Activate_210_SettingsCardErrorIconBackgroundConverter() { return new global::MasterWrapper.UI.Upgrade.SettingsCardErrorIconBackgroundConverter(); }
        object Activate_211_RemoveMsiUsingProductNameFiltersViewV3() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductNameFiltersViewV3(); }
        object Activate_212_FiltersEditorModeAsSimpleVisibilityConverter() { return new global::MasterWrapper.UI.Upgrade.FiltersEditorModeAsSimpleVisibilityConverter(); }
        object Activate_213_FiltersEditorModeAsAdvancedVisibilityConverter() { return new global::MasterWrapper.UI.Upgrade.FiltersEditorModeAsAdvancedVisibilityConverter(); }
        object Activate_214_RemoveMsiUsingProductNameFiltersViewV4() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductNameFiltersViewV4(); }
        object Activate_215_RemoveMsiUsingProductNameViewV3() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductNameViewV3(); }
        object Activate_216_RemoveMsiUsingProductNameViewV4() { return new global::MasterWrapper.UI.Upgrade.RemoveMsiUsingProductNameViewV4(); }
        object Activate_217_UpgradeActionContentTemplateSelector() { return new global::MasterWrapper.UI.Upgrade.UpgradeActionContentTemplateSelector(); }
        object Activate_218_UpgradeActionPage() { return new global::MasterWrapper.UI.Upgrade.UpgradeActionPage(); }
        object Activate_219_UpgradePage() { return new global::MasterWrapper.UI.Upgrade.UpgradePage(); }
        object Activate_220_TreeViewNode() { return new global::Microsoft.UI.Xaml.Controls.TreeViewNode(); }

        void StaticInitializer_0_XamlControlsResources() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle); }
        void StaticInitializer_4_BoolNegationConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Converters.BoolNegationConverter).TypeHandle); }
        void StaticInitializer_5_BoolToVisibilityConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Converters.BoolToVisibilityConverter).TypeHandle); }
        void StaticInitializer_6_BoolToObjectConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter).TypeHandle); }
        void StaticInitializer_8_VisibilityBasedOnContentConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter).TypeHandle); }
        void StaticInitializer_10_ViewModelLocator() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.ViewModelLocator).TypeHandle); }
        void StaticInitializer_11_CornerRadius() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.CornerRadius).TypeHandle); }
        void StaticInitializer_12_ValueType() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.ValueType).TypeHandle); }
        void StaticInitializer_14_EmptyObjectToObjectConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter).TypeHandle); }
        void StaticInitializer_15_DateFormatConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.DateFormatConverter).TypeHandle); }
        void StaticInitializer_16_StringToUriConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.StringToUriConverter).TypeHandle); }
        void StaticInitializer_17_EmptyValueAsDashConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.EmptyValueAsDashConverter).TypeHandle); }
        void StaticInitializer_18_TabToSpacesConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.TabToSpacesConverter).TypeHandle); }
        void StaticInitializer_19_StringArrayToStringConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Converters.StringArrayToStringConverter).TypeHandle); }
        void StaticInitializer_20_PowerShellScriptDisplayConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Converters.PowerShellScriptDisplayConverter).TypeHandle); }
        void StaticInitializer_21_ProgressRing() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle); }
        void StaticInitializer_23_ProgressRingTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings).TypeHandle); }
        void StaticInitializer_24_SettingsExpander() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.SettingsExpander).TypeHandle); }
        void StaticInitializer_26_IList() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<object>).TypeHandle); }
        void StaticInitializer_29_Expander() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.Expander).TypeHandle); }
        void StaticInitializer_31_ExpandDirection() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpandDirection).TypeHandle); }
        void StaticInitializer_32_Enum() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Enum).TypeHandle); }
        void StaticInitializer_35_ExpanderTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings).TypeHandle); }
        void StaticInitializer_36_SettingsCard() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.SettingsCard).TypeHandle); }
        void StaticInitializer_38_ContentAlignment() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.Controls.ContentAlignment).TypeHandle); }
        void StaticInitializer_40_ImageIcon() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ImageIcon).TypeHandle); }
        void StaticInitializer_42_ReadOnlyTextBox() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Controls.ReadOnlyTextBox).TypeHandle); }
        void StaticInitializer_44_Hyperlink() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Controls.Hyperlink).TypeHandle); }
        void StaticInitializer_45_ICommand() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Windows.Input.ICommand).TypeHandle); }
        void StaticInitializer_46_ImageHelpers() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Helpers.ImageHelpers).TypeHandle); }
        void StaticInitializer_47_InfoBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBar).TypeHandle); }
        void StaticInitializer_48_InfoBarSeverity() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity).TypeHandle); }
        void StaticInitializer_51_InfoBarTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings).TypeHandle); }
        void StaticInitializer_52_BlueprintsView() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Blueprints.BlueprintsView).TypeHandle); }
        void StaticInitializer_54_BlueprintsWindow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Blueprints.BlueprintsWindow).TypeHandle); }
        void StaticInitializer_56_SettingsCardTextBox() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox).TypeHandle); }
        void StaticInitializer_57_IAsyncRelayCommand() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand).TypeHandle); }
        void StaticInitializer_58_PowerShellHexColorStringToARGBStringConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Converters.PowerShellHexColorStringToARGBStringConverter).TypeHandle); }
        void StaticInitializer_59_NumberBox() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Controls.NumberBox).TypeHandle); }
        void StaticInitializer_60_NumberBox() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBox).TypeHandle); }
        void StaticInitializer_61_NumberBoxSpinButtonPlacementMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode).TypeHandle); }
        void StaticInitializer_62_INumberFormatter2() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2).TypeHandle); }
        void StaticInitializer_66_NumberBoxValidationMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode).TypeHandle); }
        void StaticInitializer_67_ConfigPage() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Config.ConfigPage).TypeHandle); }
        void StaticInitializer_69_DialogHelper() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::SelraTix.WinUI.Commons.Dialogs.DialogHelper).TypeHandle); }
        void StaticInitializer_70_EditLogPathDialog() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MasterWrapper.UI.Config.EditLogPathDialog).TypeHandle); }
        void StaticInitializer_71_ColorPicker() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ColorPicker).TypeHandle); }
        void StaticInitializer_72_ColorSpectrumShape() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape).TypeHandle); }
    }
}

#pragma warning restore 1591
