namespace MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo
{
    using global::MasterWrapper.UI.Controls;
    using global::MasterWrapper.UI.Converters;
    using global::MasterWrapper.UI.Dialogs;
    using global::MasterWrapper.UI.DragAndDrop;
    using global::MasterWrapper.UI.Helpers;
    using global::MasterWrapper.UI.MainActions;
    using global::MasterWrapper.UI.MainMenu;
    using global::MasterWrapper.UI.PostActions;
    using global::MasterWrapper.UI.PreActions;
    using global::MasterWrapper.UI.ScriptEditor;
    using global::MasterWrapper.UI.Validation;
    using global::Microsoft.UI.Composition.SystemBackdrops;
    using global::Microsoft.UI.Xaml.Controls;
    using global::Microsoft.Web.WebView2.Core;
    using global::Microsoft.Xaml.Interactions.Core;
    using global::Microsoft.Xaml.Interactivity;
    using global::Windows.UI;
    using global::Windows.UI.Text;

    internal partial class XamlTypeInfoProvider
    {
        private Microsoft.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember xamlMember = null;
            switch (longMemberName)
            {
            case "Microsoft.UI.Xaml.Controls.XamlControlsResources.UseCompactResources":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.XamlControlsResources");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "UseCompactResources","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_0_XamlControlsResources_UseCompactResources);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_0_XamlControlsResources_UseCompactResources);
                break;

            case "CommunityToolkit.WinUI.Converters.BoolToObjectConverter.FalseValue":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Converters.BoolToObjectConverter");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "FalseValue","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_1_BoolToObjectConverter_FalseValue);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_1_BoolToObjectConverter_FalseValue);
                break;

            case "CommunityToolkit.WinUI.Converters.BoolToObjectConverter.TrueValue":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Converters.BoolToObjectConverter");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "TrueValue","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_2_BoolToObjectConverter_TrueValue);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_2_BoolToObjectConverter_TrueValue);
                break;

            case "MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter.VisibilityWhenNotSet":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "VisibilityWhenNotSet","Microsoft.UI.Xaml.Visibility");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet);
                break;

            case "MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter.VisibilityWhenSet":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Converters.VisibilityBasedOnContentConverter");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "VisibilityWhenSet","Microsoft.UI.Xaml.Visibility");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_4_VisibilityBasedOnContentConverter_VisibilityWhenSet);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_4_VisibilityBasedOnContentConverter_VisibilityWhenSet);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.Content":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Content","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_5_SettingsExpander_Content);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_5_SettingsExpander_Content);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.Description":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_6_SettingsExpander_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_6_SettingsExpander_Description);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.Header":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_7_SettingsExpander_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_7_SettingsExpander_Header);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.HeaderIcon":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_8_SettingsExpander_HeaderIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_8_SettingsExpander_HeaderIcon);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.IsExpanded":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsExpanded","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_9_SettingsExpander_IsExpanded);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_9_SettingsExpander_IsExpanded);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.Items":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Items","System.Collections.Generic.IList`1<Object>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_10_SettingsExpander_Items);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_10_SettingsExpander_Items);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.ItemsSource":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ItemsSource","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_11_SettingsExpander_ItemsSource);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_11_SettingsExpander_ItemsSource);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.ItemTemplate":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ItemTemplate","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_12_SettingsExpander_ItemTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_12_SettingsExpander_ItemTemplate);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.ItemContainerStyleSelector":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ItemContainerStyleSelector","Microsoft.UI.Xaml.Controls.StyleSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_13_SettingsExpander_ItemContainerStyleSelector);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_13_SettingsExpander_ItemContainerStyleSelector);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.ItemsHeader":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ItemsHeader","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_14_SettingsExpander_ItemsHeader);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_14_SettingsExpander_ItemsHeader);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsExpander.ItemsFooter":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsExpander");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ItemsFooter","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_15_SettingsExpander_ItemsFooter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_15_SettingsExpander_ItemsFooter);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.Description":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_16_SettingsCard_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_16_SettingsCard_Description);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.Header":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_17_SettingsCard_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_17_SettingsCard_Header);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.HeaderIcon":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_18_SettingsCard_HeaderIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_18_SettingsCard_HeaderIcon);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.ActionIcon":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ActionIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_19_SettingsCard_ActionIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_19_SettingsCard_ActionIcon);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.ActionIconToolTip":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ActionIconToolTip","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_20_SettingsCard_ActionIconToolTip);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_20_SettingsCard_ActionIconToolTip);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.IsClickEnabled":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsClickEnabled","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_21_SettingsCard_IsClickEnabled);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_21_SettingsCard_IsClickEnabled);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.ContentAlignment":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ContentAlignment","CommunityToolkit.WinUI.Controls.ContentAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_22_SettingsCard_ContentAlignment);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_22_SettingsCard_ContentAlignment);
                break;

            case "CommunityToolkit.WinUI.Controls.SettingsCard.IsActionIconVisible":
                _ = (XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsActionIconVisible","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_23_SettingsCard_IsActionIconVisible);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_23_SettingsCard_IsActionIconVisible);
                break;

            case "MasterWrapper.UI.Controls.SettingsCardTextBox.Label":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Controls.SettingsCardTextBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Label","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_24_SettingsCardTextBox_Label);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_24_SettingsCardTextBox_Label);
                break;

            case "MasterWrapper.UI.Controls.SettingsCardTextBox.Text":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Controls.SettingsCardTextBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Text","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_25_SettingsCardTextBox_Text);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_25_SettingsCardTextBox_Text);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SpinButtonPlacementMode":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SpinButtonPlacementMode","Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_26_NumberBox_SpinButtonPlacementMode);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_26_NumberBox_SpinButtonPlacementMode);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Value":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Value","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_27_NumberBox_Value);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_27_NumberBox_Value);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.AcceptsExpression":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AcceptsExpression","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_28_NumberBox_AcceptsExpression);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_28_NumberBox_AcceptsExpression);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Description":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_29_NumberBox_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_29_NumberBox_Description);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Header":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_30_NumberBox_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_30_NumberBox_Header);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.HeaderTemplate":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderTemplate","Microsoft.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_31_NumberBox_HeaderTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_31_NumberBox_HeaderTemplate);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.IsWrapEnabled":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsWrapEnabled","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_32_NumberBox_IsWrapEnabled);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_32_NumberBox_IsWrapEnabled);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.LargeChange":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "LargeChange","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_33_NumberBox_LargeChange);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_33_NumberBox_LargeChange);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Maximum":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Maximum","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_34_NumberBox_Maximum);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_34_NumberBox_Maximum);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Minimum":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Minimum","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_35_NumberBox_Minimum);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_35_NumberBox_Minimum);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.NumberFormatter":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "NumberFormatter","Windows.Globalization.NumberFormatting.INumberFormatter2");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_36_NumberBox_NumberFormatter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_36_NumberBox_NumberFormatter);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.PlaceholderText":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PlaceholderText","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_37_NumberBox_PlaceholderText);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_37_NumberBox_PlaceholderText);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.PreventKeyboardDisplayOnProgrammaticFocus":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PreventKeyboardDisplayOnProgrammaticFocus","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_38_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_38_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SelectionFlyout":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SelectionFlyout","Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_39_NumberBox_SelectionFlyout);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_39_NumberBox_SelectionFlyout);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SelectionHighlightColor":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SelectionHighlightColor","Microsoft.UI.Xaml.Media.SolidColorBrush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_40_NumberBox_SelectionHighlightColor);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_40_NumberBox_SelectionHighlightColor);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SmallChange":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SmallChange","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_41_NumberBox_SmallChange);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_41_NumberBox_SmallChange);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Text":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Text","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_42_NumberBox_Text);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_42_NumberBox_Text);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.TextReadingOrder":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "TextReadingOrder","Microsoft.UI.Xaml.TextReadingOrder");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_43_NumberBox_TextReadingOrder);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_43_NumberBox_TextReadingOrder);
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.ValidationMode":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ValidationMode","Microsoft.UI.Xaml.Controls.NumberBoxValidationMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_44_NumberBox_ValidationMode);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_44_NumberBox_ValidationMode);
                break;

            case "MasterWrapper.UI.Controls.DataDisplayControl.Label":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Controls.DataDisplayControl");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Label","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_45_DataDisplayControl_Label);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_45_DataDisplayControl_Label);
                break;

            case "MasterWrapper.UI.Controls.DataDisplayControl.Text":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Controls.DataDisplayControl");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Text","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_46_DataDisplayControl_Text);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_46_DataDisplayControl_Text);
                break;

            case "MasterWrapper.UI.Helpers.ColumnSharedSizeHelper.SharedSizeGroup":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Helpers.ColumnSharedSizeHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SharedSizeGroup","String");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_47_ColumnSharedSizeHelper_SharedSizeGroup);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_47_ColumnSharedSizeHelper_SharedSizeGroup);
                break;

            case "MasterWrapper.UI.Helpers.ColumnSharedSizeHelper.Groups":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Helpers.ColumnSharedSizeHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Groups","System.Collections.Generic.Dictionary`2<String, MasterWrapper.UI.Helpers.ColumnSharedSizeGroup>");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_48_ColumnSharedSizeHelper_Groups);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_48_ColumnSharedSizeHelper_Groups);
                break;

            case "MasterWrapper.UI.Helpers.ColumnSharedSizeHelper.IsSharedSizeScope":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Helpers.ColumnSharedSizeHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsSharedSizeScope","Boolean");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_49_ColumnSharedSizeHelper_IsSharedSizeScope);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_49_ColumnSharedSizeHelper_IsSharedSizeScope);
                break;

            case "MasterWrapper.UI.Dialogs.DialogHelper.CloseButtonText":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Dialogs.DialogHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CloseButtonText","String");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_50_DialogHelper_CloseButtonText);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_50_DialogHelper_CloseButtonText);
                break;

            case "MasterWrapper.UI.Dialogs.DialogHelper.PrimaryButtonText":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Dialogs.DialogHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PrimaryButtonText","String");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_51_DialogHelper_PrimaryButtonText);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_51_DialogHelper_PrimaryButtonText);
                break;

            case "MasterWrapper.UI.Dialogs.DialogHelper.Title":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Dialogs.DialogHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Title","String");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_52_DialogHelper_Title);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_52_DialogHelper_Title);
                break;

            case "MasterWrapper.UI.Dialogs.DialogHelper.CloseButtonCommand":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Dialogs.DialogHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CloseButtonCommand","System.Windows.Input.ICommand");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_53_DialogHelper_CloseButtonCommand);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_53_DialogHelper_CloseButtonCommand);
                break;

            case "MasterWrapper.UI.Dialogs.DialogHelper.PrimaryButtonCommand":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Dialogs.DialogHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PrimaryButtonCommand","System.Windows.Input.ICommand");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_54_DialogHelper_PrimaryButtonCommand);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_54_DialogHelper_PrimaryButtonCommand);
                break;

            case "MasterWrapper.UI.DragAndDrop.DropFilesHelper.AllowDrop":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.DragAndDrop.DropFilesHelper");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AllowDrop","Boolean");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_55_DropFilesHelper_AllowDrop);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_55_DropFilesHelper_AllowDrop);
                break;

            case "Microsoft.Xaml.Interactivity.Interaction.Behaviors":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactivity.Interaction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Behaviors","Microsoft.Xaml.Interactivity.BehaviorCollection");
                xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_56_Interaction_Behaviors);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_56_Interaction_Behaviors);
                break;

            case "Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>.AssociatedObject":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AssociatedObject","Microsoft.UI.Xaml.UIElement");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_57_Behavior_AssociatedObject);
                xamlMember.SetIsReadOnly();
                break;

            case "MasterWrapper.UI.MainActions.MainActionView.Description":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.MainActions.MainActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_58_MainActionView_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_58_MainActionView_Description);
                break;

            case "MasterWrapper.UI.MainActions.MainActionView.Header":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.MainActions.MainActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_59_MainActionView_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_59_MainActionView_Header);
                break;

            case "MasterWrapper.UI.MainActions.MainActionView.HeaderIcon":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.MainActions.MainActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_60_MainActionView_HeaderIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_60_MainActionView_HeaderIcon);
                break;

            case "Microsoft.UI.Xaml.Controls.ImageIcon.Source":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ImageIcon");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Source","Microsoft.UI.Xaml.Media.ImageSource");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_61_ImageIcon_Source);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_61_ImageIcon_Source);
                break;

            case "Microsoft.UI.Xaml.Controls.WebView2.DefaultBackgroundColor":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "DefaultBackgroundColor","Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_62_WebView2_DefaultBackgroundColor);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_62_WebView2_DefaultBackgroundColor);
                break;

            case "MasterWrapper.UI.ScriptEditor.ScriptEditor.Text":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.ScriptEditor.ScriptEditor");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Text","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_63_ScriptEditor_Text);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_63_ScriptEditor_Text);
                break;

            case "Microsoft.UI.Xaml.Controls.WebView2.CanGoBack":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CanGoBack","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_64_WebView2_CanGoBack);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_64_WebView2_CanGoBack);
                break;

            case "Microsoft.UI.Xaml.Controls.WebView2.CanGoForward":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CanGoForward","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_65_WebView2_CanGoForward);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_65_WebView2_CanGoForward);
                break;

            case "Microsoft.UI.Xaml.Controls.WebView2.CoreWebView2":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CoreWebView2","Microsoft.Web.WebView2.Core.CoreWebView2");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_66_WebView2_CoreWebView2);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.WebView2.Source":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Source","System.Uri");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_67_WebView2_Source);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_67_WebView2_Source);
                break;

            case "Microsoft.UI.Xaml.Thickness.Left":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Left","Double");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_68_Thickness_Left);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_68_Thickness_Left);
                break;

            case "Microsoft.UI.Xaml.Thickness.Top":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Top","Double");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_69_Thickness_Top);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_69_Thickness_Top);
                break;

            case "Microsoft.UI.Xaml.Thickness.Right":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Right","Double");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_70_Thickness_Right);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_70_Thickness_Right);
                break;

            case "Microsoft.UI.Xaml.Thickness.Bottom":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Bottom","Double");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_71_Thickness_Bottom);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_71_Thickness_Bottom);
                break;

            case "MasterWrapper.UI.MainMenu.MainMenuPageItemSelector.PageTemplate":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.MainMenu.MainMenuPageItemSelector");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PageTemplate","Microsoft.UI.Xaml.DataTemplate");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_72_MainMenuPageItemSelector_PageTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_72_MainMenuPageItemSelector_PageTemplate);
                break;

            case "MasterWrapper.UI.MainMenu.MainMenuPageItemSelector.SeperatorTemplate":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.MainMenu.MainMenuPageItemSelector");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SeperatorTemplate","Microsoft.UI.Xaml.DataTemplate");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_73_MainMenuPageItemSelector_SeperatorTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_73_MainMenuPageItemSelector_SeperatorTemplate);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.Icon":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Icon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_74_NavigationViewItem_Icon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_74_NavigationViewItem_Icon);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.CompactPaneLength":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CompactPaneLength","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_75_NavigationViewItem_CompactPaneLength);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.HasUnrealizedChildren":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HasUnrealizedChildren","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_76_NavigationViewItem_HasUnrealizedChildren);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_76_NavigationViewItem_HasUnrealizedChildren);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.InfoBadge":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "InfoBadge","Microsoft.UI.Xaml.Controls.InfoBadge");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_77_NavigationViewItem_InfoBadge);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_77_NavigationViewItem_InfoBadge);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.IsChildSelected":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsChildSelected","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_78_NavigationViewItem_IsChildSelected);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_78_NavigationViewItem_IsChildSelected);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.IsExpanded":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsExpanded","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_79_NavigationViewItem_IsExpanded);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_79_NavigationViewItem_IsExpanded);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItems":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItems","System.Collections.Generic.IList`1<Object>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_80_NavigationViewItem_MenuItems);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItemsSource":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemsSource","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_81_NavigationViewItem_MenuItemsSource);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_81_NavigationViewItem_MenuItemsSource);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItem.SelectsOnInvoked":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SelectsOnInvoked","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_82_NavigationViewItem_SelectsOnInvoked);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_82_NavigationViewItem_SelectsOnInvoked);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationViewItemBase.IsSelected":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsSelected","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_83_NavigationViewItemBase_IsSelected);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_83_NavigationViewItemBase_IsSelected);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItemsSource":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "FooterMenuItemsSource","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_84_NavigationView_FooterMenuItemsSource);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_84_NavigationView_FooterMenuItemsSource);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsBackButtonVisible":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsBackButtonVisible","Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_85_NavigationView_IsBackButtonVisible);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_85_NavigationView_IsBackButtonVisible);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneVisible":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsPaneVisible","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_86_NavigationView_IsPaneVisible);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_86_NavigationView_IsPaneVisible);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsSettingsVisible":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsSettingsVisible","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_87_NavigationView_IsSettingsVisible);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_87_NavigationView_IsSettingsVisible);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsTitleBarAutoPaddingEnabled":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsTitleBarAutoPaddingEnabled","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_88_NavigationView_IsTitleBarAutoPaddingEnabled);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_88_NavigationView_IsTitleBarAutoPaddingEnabled);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplateSelector":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemTemplateSelector","Microsoft.UI.Xaml.Controls.DataTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_89_NavigationView_MenuItemTemplateSelector);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_89_NavigationView_MenuItemTemplateSelector);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemsSource":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemsSource","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_90_NavigationView_MenuItemsSource);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_90_NavigationView_MenuItemsSource);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.OpenPaneLength":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "OpenPaneLength","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_91_NavigationView_OpenPaneLength);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_91_NavigationView_OpenPaneLength);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneDisplayMode":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneDisplayMode","Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_92_NavigationView_PaneDisplayMode);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_92_NavigationView_PaneDisplayMode);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.SelectedItem":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SelectedItem","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_93_NavigationView_SelectedItem);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_93_NavigationView_SelectedItem);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.Header":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_94_NavigationView_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_94_NavigationView_Header);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.AlwaysShowHeader":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AlwaysShowHeader","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_95_NavigationView_AlwaysShowHeader);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_95_NavigationView_AlwaysShowHeader);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.AutoSuggestBox":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AutoSuggestBox","Microsoft.UI.Xaml.Controls.AutoSuggestBox");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_96_NavigationView_AutoSuggestBox);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_96_NavigationView_AutoSuggestBox);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.CompactModeThresholdWidth":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CompactModeThresholdWidth","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_97_NavigationView_CompactModeThresholdWidth);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_97_NavigationView_CompactModeThresholdWidth);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.CompactPaneLength":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CompactPaneLength","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_98_NavigationView_CompactPaneLength);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_98_NavigationView_CompactPaneLength);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.ContentOverlay":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ContentOverlay","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_99_NavigationView_ContentOverlay);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_99_NavigationView_ContentOverlay);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.DisplayMode":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "DisplayMode","Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_100_NavigationView_DisplayMode);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.ExpandedModeThresholdWidth":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ExpandedModeThresholdWidth","Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_101_NavigationView_ExpandedModeThresholdWidth);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_101_NavigationView_ExpandedModeThresholdWidth);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItems":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "FooterMenuItems","System.Collections.Generic.IList`1<Object>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_102_NavigationView_FooterMenuItems);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.HeaderTemplate":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderTemplate","Microsoft.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_103_NavigationView_HeaderTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_103_NavigationView_HeaderTemplate);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsBackEnabled":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsBackEnabled","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_104_NavigationView_IsBackEnabled);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_104_NavigationView_IsBackEnabled);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneOpen":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsPaneOpen","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_105_NavigationView_IsPaneOpen);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_105_NavigationView_IsPaneOpen);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneToggleButtonVisible":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsPaneToggleButtonVisible","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_106_NavigationView_IsPaneToggleButtonVisible);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_106_NavigationView_IsPaneToggleButtonVisible);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemContainerStyle":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemContainerStyle","Microsoft.UI.Xaml.Style");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_107_NavigationView_MenuItemContainerStyle);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_107_NavigationView_MenuItemContainerStyle);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemContainerStyleSelector":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemContainerStyleSelector","Microsoft.UI.Xaml.Controls.StyleSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_108_NavigationView_MenuItemContainerStyleSelector);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_108_NavigationView_MenuItemContainerStyleSelector);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplate":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItemTemplate","Microsoft.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_109_NavigationView_MenuItemTemplate);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_109_NavigationView_MenuItemTemplate);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.MenuItems":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "MenuItems","System.Collections.Generic.IList`1<Object>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_110_NavigationView_MenuItems);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.OverflowLabelMode":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "OverflowLabelMode","Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_111_NavigationView_OverflowLabelMode);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_111_NavigationView_OverflowLabelMode);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneCustomContent":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneCustomContent","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_112_NavigationView_PaneCustomContent);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_112_NavigationView_PaneCustomContent);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneFooter":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneFooter","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_113_NavigationView_PaneFooter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_113_NavigationView_PaneFooter);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneHeader":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneHeader","Microsoft.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_114_NavigationView_PaneHeader);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_114_NavigationView_PaneHeader);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneTitle":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneTitle","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_115_NavigationView_PaneTitle);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_115_NavigationView_PaneTitle);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.PaneToggleButtonStyle":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "PaneToggleButtonStyle","Microsoft.UI.Xaml.Style");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_116_NavigationView_PaneToggleButtonStyle);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_116_NavigationView_PaneToggleButtonStyle);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.SelectionFollowsFocus":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SelectionFollowsFocus","Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_117_NavigationView_SelectionFollowsFocus);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_117_NavigationView_SelectionFollowsFocus);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.SettingsItem":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SettingsItem","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_118_NavigationView_SettingsItem);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.ShoulderNavigationEnabled":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ShoulderNavigationEnabled","Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_119_NavigationView_ShoulderNavigationEnabled);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_119_NavigationView_ShoulderNavigationEnabled);
                break;

            case "Microsoft.UI.Xaml.Controls.NavigationView.TemplateSettings":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "TemplateSettings","Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_120_NavigationView_TemplateSettings);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Media.MicaBackdrop.Kind":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Media.MicaBackdrop");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Kind","Microsoft.UI.Composition.SystemBackdrops.MicaKind");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_121_MicaBackdrop_Kind);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_121_MicaBackdrop_Kind);
                break;

            case "MasterWrapper.UI.PostActions.PostActionView.ActionVerb":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PostActions.PostActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ActionVerb","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_122_PostActionView_ActionVerb);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_122_PostActionView_ActionVerb);
                break;

            case "MasterWrapper.UI.PostActions.PostActionView.Description":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PostActions.PostActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_123_PostActionView_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_123_PostActionView_Description);
                break;

            case "MasterWrapper.UI.PostActions.PostActionView.Header":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PostActions.PostActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_124_PostActionView_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_124_PostActionView_Header);
                break;

            case "MasterWrapper.UI.PostActions.PostActionView.HeaderIcon":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PostActions.PostActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_125_PostActionView_HeaderIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_125_PostActionView_HeaderIcon);
                break;

            case "MasterWrapper.UI.PreActions.PreActionView.ActionVerb":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PreActions.PreActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ActionVerb","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_126_PreActionView_ActionVerb);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_126_PreActionView_ActionVerb);
                break;

            case "MasterWrapper.UI.PreActions.PreActionView.Description":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PreActions.PreActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Description","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_127_PreActionView_Description);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_127_PreActionView_Description);
                break;

            case "MasterWrapper.UI.PreActions.PreActionView.Header":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PreActions.PreActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Header","String");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_128_PreActionView_Header);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_128_PreActionView_Header);
                break;

            case "MasterWrapper.UI.PreActions.PreActionView.HeaderIcon":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.PreActions.PreActionView");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_129_PreActionView_HeaderIcon);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_129_PreActionView_HeaderIcon);
                break;

            case "MasterWrapper.UI.Validation.ValidatedControl.ValidatedProperty":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Validation.ValidatedControl");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ValidatedProperty","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_130_ValidatedControl_ValidatedProperty);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_130_ValidatedControl_ValidatedProperty);
                break;

            case "MasterWrapper.UI.Validation.ValidatedControl.ValidationContex":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Validation.ValidatedControl");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "ValidationContex","Object");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_131_ValidatedControl_ValidationContex);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_131_ValidatedControl_ValidationContex);
                break;

            case "MasterWrapper.UI.Validation.ValidatedControl.Errors":
                _ = (XamlUserType)GetXamlTypeByName("MasterWrapper.UI.Validation.ValidatedControl");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Errors","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_132_ValidatedControl_Errors);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_132_ValidatedControl_Errors);
                break;

            case "Microsoft.Xaml.Interactivity.Trigger.Actions":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Actions","Microsoft.Xaml.Interactivity.ActionCollection");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_133_Trigger_Actions);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.EventName":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "EventName","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_134_EventTriggerBehavior_EventName);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_134_EventTriggerBehavior_EventName);
                break;

            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.SourceObject":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "SourceObject","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_135_EventTriggerBehavior_SourceObject);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_135_EventTriggerBehavior_SourceObject);
                break;

            case "Microsoft.Xaml.Interactivity.Behavior.AssociatedObject":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "AssociatedObject","Microsoft.UI.Xaml.DependencyObject");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_136_Behavior_AssociatedObject);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.Command":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Command","System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_137_InvokeCommandAction_Command);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_137_InvokeCommandAction_Command);
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.CommandParameter":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "CommandParameter","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_138_InvokeCommandAction_CommandParameter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_138_InvokeCommandAction_CommandParameter);
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverter":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "InputConverter","Microsoft.UI.Xaml.Data.IValueConverter");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_139_InvokeCommandAction_InputConverter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_139_InvokeCommandAction_InputConverter);
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterParameter":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "InputConverterParameter","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_140_InvokeCommandAction_InputConverterParameter);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_140_InvokeCommandAction_InputConverterParameter);
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterLanguage":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "InputConverterLanguage","String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_141_InvokeCommandAction_InputConverterLanguage);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_141_InvokeCommandAction_InputConverterLanguage);
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Children":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Children","System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_142_TreeViewNode_Children);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Content":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Content","Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_143_TreeViewNode_Content);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_143_TreeViewNode_Content);
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Depth":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Depth","Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_144_TreeViewNode_Depth);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.HasChildren":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HasChildren","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_145_TreeViewNode_HasChildren);
                xamlMember.SetIsReadOnly();
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.HasUnrealizedChildren":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "HasUnrealizedChildren","Boolean");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_146_TreeViewNode_HasUnrealizedChildren);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_146_TreeViewNode_HasUnrealizedChildren);
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.IsExpanded":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "IsExpanded","Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_147_TreeViewNode_IsExpanded);
                xamlMember.Setter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Setter(set_147_TreeViewNode_IsExpanded);
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Parent":
                _ = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.XamlMember(this, "Parent","Microsoft.UI.Xaml.Controls.TreeViewNode");
                xamlMember.Getter = new global::MasterWrapper.MasterWrapperWinUI3_XamlTypeInfo.Getter(get_148_TreeViewNode_Parent);
                xamlMember.SetIsReadOnly();
                break;
            }
            return xamlMember;
        }
    }
}
