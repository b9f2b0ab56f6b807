#pragma warning disable 1591

namespace MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];

            switch(typeIndex)
            {
                case 0:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                    userType.Activator = Activate_0_XamlControlsResources;
                    userType.DictionaryAdd = MapAdd_0_XamlControlsResources;
                    userType.AddMemberName("UseCompactResources");
                    xamlType = userType;
                    break;

                case 1:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 2:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 3:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 4:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.WinUI.Converters.BoolToObjectConverter"));
                    userType.Activator = Activate_4_BoolToVisibilityConverter;
                    xamlType = userType;
                    break;

                case 5:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.Activator = Activate_5_BoolToObjectConverter;
                    userType.AddMemberName("FalseValue");
                    userType.AddMemberName("TrueValue");
                    xamlType = userType;
                    break;

                case 6:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 7:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_7_VisibilityBasedOnContentConverter;
                    userType.AddMemberName("VisibilityWhenNotSet");
                    userType.AddMemberName("VisibilityWhenSet");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 8:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 9:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_9_ViewModelLocator;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 10:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType.Activator = Activate_10_SettingsExpander;
                    userType.SetContentPropertyName("CommunityToolkit.WinUI.Controls.SettingsExpander.Content");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderIcon");
                    userType.AddMemberName("IsExpanded");
                    userType.AddMemberName("Items");
                    userType.AddMemberName("ItemsSource");
                    userType.AddMemberName("ItemTemplate");
                    userType.AddMemberName("ItemContainerStyleSelector");
                    userType.AddMemberName("ItemsHeader");
                    userType.AddMemberName("ItemsFooter");
                    xamlType = userType;
                    break;

                case 11:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 12:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 13:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    userType.CollectionAdd = VectorAdd_13_IList;
                    xamlType = userType;
                    break;

                case 14:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 15:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 16:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.ButtonBase"));
                    userType.Activator = Activate_16_SettingsCard;
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderIcon");
                    userType.AddMemberName("ActionIcon");
                    userType.AddMemberName("ActionIconToolTip");
                    userType.AddMemberName("IsClickEnabled");
                    userType.AddMemberName("ContentAlignment");
                    userType.AddMemberName("IsActionIconVisible");
                    xamlType = userType;
                    break;

                case 17:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 18:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 19:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 20:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Right", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Right);
                    userType.AddEnumValue("Left", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Left);
                    userType.AddEnumValue("Vertical", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Vertical);
                    xamlType = userType;
                    break;

                case 21:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    break;

                case 22:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    break;

                case 23:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType.Activator = Activate_23_SettingsCardTextBox;
                    userType.AddMemberName("Label");
                    userType.AddMemberName("Text");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 24:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType.Activator = Activate_24_NumberBox;
                    userType.AddMemberName("SpinButtonPlacementMode");
                    userType.AddMemberName("Value");
                    userType.AddMemberName("AcceptsExpression");
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderTemplate");
                    userType.AddMemberName("IsWrapEnabled");
                    userType.AddMemberName("LargeChange");
                    userType.AddMemberName("Maximum");
                    userType.AddMemberName("Minimum");
                    userType.AddMemberName("NumberFormatter");
                    userType.AddMemberName("PlaceholderText");
                    userType.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                    userType.AddMemberName("SelectionFlyout");
                    userType.AddMemberName("SelectionHighlightColor");
                    userType.AddMemberName("SmallChange");
                    userType.AddMemberName("Text");
                    userType.AddMemberName("TextReadingOrder");
                    userType.AddMemberName("ValidationMode");
                    xamlType = userType;
                    break;

                case 25:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                    userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                    userType.AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                    xamlType = userType;
                    break;

                case 26:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 27:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 28:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 29:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 30:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 31:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 32:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                    userType.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                    xamlType = userType;
                    break;

                case 33:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_33_ConfigPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 34:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 35:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 36:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_36_EmptyValueAsDashConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 37:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType.Activator = Activate_37_DataDisplayControl;
                    userType.AddMemberName("Label");
                    userType.AddMemberName("Text");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 38:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("SharedSizeGroup");
                    userType.AddMemberName("Groups");
                    userType.AddMemberName("IsSharedSizeScope");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 39:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    userType.DictionaryAdd = MapAdd_39_Dictionary;
                    xamlType = userType;
                    break;

                case 40:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.Activator = Activate_40_ColumnSharedSizeGroup;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 41:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TextBox"));
                    userType.Activator = Activate_41_ReadOnlyTextBox;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 42:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 43:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_43_SettingsCardTextBoxEditingDialog;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 44:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_44_WebView2RequiredDialog;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 45:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_45_EditGeneralInfoDialog;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 46:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_46_ActivateLicenseDialog;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 47:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_47_DialogHelper;
                    userType.AddMemberName("CloseButtonText");
                    userType.AddMemberName("PrimaryButtonText");
                    userType.AddMemberName("Title");
                    userType.AddMemberName("CloseButtonCommand");
                    userType.AddMemberName("PrimaryButtonCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 48:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 49:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_49_DropFilesHelper;
                    userType.AddMemberName("AllowDrop");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 50:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_50_GeneralPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 51:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Behaviors");
                    xamlType = userType;
                    break;

                case 52:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                    userType.SetIsReturnTypeStub();
                    userType.CollectionAdd = VectorAdd_52_BehaviorCollection;
                    xamlType = userType;
                    break;

                case 53:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 54:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>"));
                    userType.Activator = Activate_54_ScrollParentWhenHoldingControlBehavior;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 55:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                    userType.AddMemberName("AssociatedObject");
                    xamlType = userType;
                    break;

                case 56:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.AddMemberName("AssociatedObject");
                    xamlType = userType;
                    break;

                case 57:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_57_MainActionView;
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderIcon");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 58:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconElement"));
                    userType.Activator = Activate_58_ImageIcon;
                    userType.AddMemberName("Source");
                    xamlType = userType;
                    break;

                case 59:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 60:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_60_MainActionsPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 61:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2"));
                    userType.Activator = Activate_61_ScriptEditor;
                    userType.AddMemberName("Text");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 62:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userType.Activator = Activate_62_WebView2;
                    userType.AddMemberName("DefaultBackgroundColor");
                    userType.AddMemberName("CanGoBack");
                    userType.AddMemberName("CanGoForward");
                    userType.AddMemberName("CoreWebView2");
                    userType.AddMemberName("Source");
                    xamlType = userType;
                    break;

                case 63:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 64:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 65:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 66:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 67:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.AddMemberName("Left");
                    userType.AddMemberName("Top");
                    userType.AddMemberName("Right");
                    userType.AddMemberName("Bottom");
                    xamlType = userType;
                    break;

                case 68:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_68_MainMenuContentPaddingConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 69:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = Activate_69_MainMenuPageItemSelector;
                    userType.AddMemberName("PageTemplate");
                    userType.AddMemberName("SeperatorTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 70:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 71:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase"));
                    userType.Activator = Activate_71_NavigationViewItem;
                    userType.AddMemberName("Icon");
                    userType.AddMemberName("CompactPaneLength");
                    userType.AddMemberName("HasUnrealizedChildren");
                    userType.AddMemberName("InfoBadge");
                    userType.AddMemberName("IsChildSelected");
                    userType.AddMemberName("IsExpanded");
                    userType.AddMemberName("MenuItems");
                    userType.AddMemberName("MenuItemsSource");
                    userType.AddMemberName("SelectsOnInvoked");
                    xamlType = userType;
                    break;

                case 72:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType.AddMemberName("IsSelected");
                    xamlType = userType;
                    break;

                case 73:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 74:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase"));
                    userType.Activator = Activate_74_NavigationViewItemSeparator;
                    xamlType = userType;
                    break;

                case 75:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = Activate_75_NavigationView;
                    userType.AddMemberName("FooterMenuItemsSource");
                    userType.AddMemberName("IsBackButtonVisible");
                    userType.AddMemberName("IsPaneVisible");
                    userType.AddMemberName("IsSettingsVisible");
                    userType.AddMemberName("IsTitleBarAutoPaddingEnabled");
                    userType.AddMemberName("MenuItemTemplateSelector");
                    userType.AddMemberName("MenuItemsSource");
                    userType.AddMemberName("OpenPaneLength");
                    userType.AddMemberName("PaneDisplayMode");
                    userType.AddMemberName("SelectedItem");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("AlwaysShowHeader");
                    userType.AddMemberName("AutoSuggestBox");
                    userType.AddMemberName("CompactModeThresholdWidth");
                    userType.AddMemberName("CompactPaneLength");
                    userType.AddMemberName("ContentOverlay");
                    userType.AddMemberName("DisplayMode");
                    userType.AddMemberName("ExpandedModeThresholdWidth");
                    userType.AddMemberName("FooterMenuItems");
                    userType.AddMemberName("HeaderTemplate");
                    userType.AddMemberName("IsBackEnabled");
                    userType.AddMemberName("IsPaneOpen");
                    userType.AddMemberName("IsPaneToggleButtonVisible");
                    userType.AddMemberName("MenuItemContainerStyle");
                    userType.AddMemberName("MenuItemContainerStyleSelector");
                    userType.AddMemberName("MenuItemTemplate");
                    userType.AddMemberName("MenuItems");
                    userType.AddMemberName("OverflowLabelMode");
                    userType.AddMemberName("PaneCustomContent");
                    userType.AddMemberName("PaneFooter");
                    userType.AddMemberName("PaneHeader");
                    userType.AddMemberName("PaneTitle");
                    userType.AddMemberName("PaneToggleButtonStyle");
                    userType.AddMemberName("SelectionFollowsFocus");
                    userType.AddMemberName("SettingsItem");
                    userType.AddMemberName("ShoulderNavigationEnabled");
                    userType.AddMemberName("TemplateSettings");
                    xamlType = userType;
                    break;

                case 76:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Collapsed", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Collapsed);
                    userType.AddEnumValue("Visible", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Visible);
                    userType.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Auto);
                    xamlType = userType;
                    break;

                case 77:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Auto);
                    userType.AddEnumValue("Left", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Left);
                    userType.AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Top);
                    userType.AddEnumValue("LeftCompact", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftCompact);
                    userType.AddEnumValue("LeftMinimal", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftMinimal);
                    xamlType = userType;
                    break;

                case 78:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 79:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Minimal", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Minimal);
                    userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Compact);
                    userType.AddEnumValue("Expanded", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Expanded);
                    xamlType = userType;
                    break;

                case 80:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 81:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("MoreLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.MoreLabel);
                    userType.AddEnumValue("NoLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.NoLabel);
                    xamlType = userType;
                    break;

                case 82:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Disabled);
                    userType.AddEnumValue("Enabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Enabled);
                    xamlType = userType;
                    break;

                case 83:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("WhenSelectionFollowsFocus", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.WhenSelectionFollowsFocus);
                    userType.AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Always);
                    userType.AddEnumValue("Never", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Never);
                    xamlType = userType;
                    break;

                case 84:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;

                case 85:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_85_MainMenuPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 86:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                    userType.Activator = Activate_86_MicaBackdrop;
                    userType.AddMemberName("Kind");
                    xamlType = userType;
                    break;

                case 87:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 88:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Base", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base);
                    userType.AddEnumValue("BaseAlt", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt);
                    xamlType = userType;
                    break;

                case 89:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_89_TitleBarView;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 90:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                    userType.Activator = Activate_90_MainWindow;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 91:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 92:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_92_PostActionView;
                    userType.AddMemberName("ActionVerb");
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderIcon");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 93:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_93_PostActionsPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 94:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_94_StringFormatConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 95:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_95_PreActionView;
                    userType.AddMemberName("ActionVerb");
                    userType.AddMemberName("Description");
                    userType.AddMemberName("Header");
                    userType.AddMemberName("HeaderIcon");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 96:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_96_PreActionsPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 97:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_97_AllowDeferVisibilityConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 98:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_98_EnumToDisplayNameConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 99:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_99_ScriptEditorPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 100:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_100_AboutAppView;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 101:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = Activate_101_ValidatedControl;
                    userType.AddMemberName("ValidatedProperty");
                    userType.AddMemberName("ValidationContex");
                    userType.AddMemberName("Errors");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 102:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_102_SettingsPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 103:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_103_StartupPage;
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;

                case 104:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                    userType.Activator = Activate_104_EventTriggerBehavior;
                    userType.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType.AddMemberName("EventName");
                    userType.AddMemberName("SourceObject");
                    xamlType = userType;
                    break;

                case 105:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                    userType.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType.AddMemberName("Actions");
                    xamlType = userType;
                    break;

                case 106:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                    userType.SetIsReturnTypeStub();
                    userType.CollectionAdd = VectorAdd_106_ActionCollection;
                    xamlType = userType;
                    break;

                case 107:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.Activator = Activate_107_InvokeCommandAction;
                    userType.AddMemberName("Command");
                    userType.AddMemberName("CommandParameter");
                    userType.AddMemberName("InputConverter");
                    userType.AddMemberName("InputConverterParameter");
                    userType.AddMemberName("InputConverterLanguage");
                    xamlType = userType;
                    break;

                case 108:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 109:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button"));
                    userType.Activator = Activate_109_DropDownButton;
                    xamlType = userType;
                    break;

                case 110:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;

                case 111:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType.Activator = Activate_111_TreeViewNode;
                    userType.AddMemberName("Children");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("Depth");
                    userType.AddMemberName("HasChildren");
                    userType.AddMemberName("HasUnrealizedChildren");
                    userType.AddMemberName("IsExpanded");
                    userType.AddMemberName("Parent");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;

                case 112:
                    userType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    userType.CollectionAdd = VectorAdd_112_IList;
                    xamlType = userType;
                    break;

                case 113:
                    xamlType = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                    break;
            }
            return xamlType;
        }
    }
}

#pragma warning restore 1591
