namespace Voip.Voip_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
          get
          {
            if (_otherProviders is null)
            {
              global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> newProviders = new global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                      global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Core_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_DataGrid_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Input_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Layout_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Markdown_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Media_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::CustomWindowLib.CustomWindowLib_XamlTypeInfo.XamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
                      providerToAdd = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                      newProviders.Add(providerToAdd);
              _otherProviders = newProviders;
            }
            return _otherProviders;
          }
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType result = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType firstNonConstructibleType = null;
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xamlMetadataProvider in OtherProviders)
            {
                result = xamlMetadataProvider.GetXamlType(typeName);
                if(result != null)
                {
                    if (result.IsConstructible)
                    {
                        return result;
                    }
                    else
                    {
                        firstNonConstructibleType = result;
                    }
                }
            }
            return firstNonConstructibleType;
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType result = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType firstNonConstructibleType = null;
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xamlMetadataProvider in OtherProviders)
            {
                result = xamlMetadataProvider.GetXamlType(type);
                if(result != null)
                {
                    if (result.IsConstructible)
                    {
                        return result;
                    }
                    else
                    {
                        firstNonConstructibleType = result;
                    }
                }
            }
            return firstNonConstructibleType;
        }

        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources;
        }
        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources =(bool) Value;
        }
        private object get_1_WindowEx_WindowContent(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).WindowContent;
        }
        private void set_1_WindowEx_WindowContent(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).WindowContent = Value;
        }
        private object get_2_WindowEx_Width(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).Width;
        }
        private void set_2_WindowEx_Width(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).Width =(double) Value;
        }
        private object get_3_WindowEx_Height(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).Height;
        }
        private void set_3_WindowEx_Height(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).Height =(double) Value;
        }
        private object get_4_WindowEx_MinWidth(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).MinWidth;
        }
        private void set_4_WindowEx_MinWidth(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).MinWidth =(double) Value;
        }
        private object get_5_WindowEx_MinHeight(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).MinHeight;
        }
        private void set_5_WindowEx_MinHeight(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).MinHeight =(double) Value;
        }
        private object get_6_WindowEx_MaxWidth(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).MaxWidth;
        }
        private void set_6_WindowEx_MaxWidth(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).MaxWidth =(double) Value;
        }
        private object get_7_WindowEx_Title(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).Title;
        }
        private void set_7_WindowEx_Title(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).Title =(string) Value;
        }
        private object get_8_WindowEx_IsShownInSwitchers(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsShownInSwitchers;
        }
        private void set_8_WindowEx_IsShownInSwitchers(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsShownInSwitchers =(bool) Value;
        }
        private object get_9_WindowEx_IsMinimizable(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsMinimizable;
        }
        private void set_9_WindowEx_IsMinimizable(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsMinimizable =(bool) Value;
        }
        private object get_10_WindowEx_IsMaximizable(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsMaximizable;
        }
        private void set_10_WindowEx_IsMaximizable(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsMaximizable =(bool) Value;
        }
        private object get_11_WindowEx_IsAlwaysOnTop(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsAlwaysOnTop;
        }
        private void set_11_WindowEx_IsAlwaysOnTop(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsAlwaysOnTop =(bool) Value;
        }
        private object get_12_WindowBase_CustomWindow(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.WindowBase)instance).CustomWindow;
        }
        private object get_13_WindowBase_IsFullScreen(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.WindowBase)instance).IsFullScreen;
        }
        private object get_14_WindowBase_IsMaximized(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.WindowBase)instance).IsMaximized;
        }
        private object get_15_WindowEx_AppWindow(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).AppWindow;
        }
        private object get_16_WindowEx_TaskBarIcon(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).TaskBarIcon;
        }
        private void set_16_WindowEx_TaskBarIcon(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).TaskBarIcon =(global::WinUIEx.Icon) Value;
        }
        private object get_17_WindowEx_PersistenceId(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).PersistenceId;
        }
        private void set_17_WindowEx_PersistenceId(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).PersistenceId =(string) Value;
        }
        private object get_18_WindowEx_IsTitleBarVisible(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsTitleBarVisible;
        }
        private void set_18_WindowEx_IsTitleBarVisible(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsTitleBarVisible =(bool) Value;
        }
        private object get_19_WindowEx_IsResizable(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).IsResizable;
        }
        private void set_19_WindowEx_IsResizable(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).IsResizable =(bool) Value;
        }
        private object get_20_WindowEx_WindowState(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).WindowState;
        }
        private void set_20_WindowEx_WindowState(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).WindowState =(global::WinUIEx.WindowState) Value;
        }
        private object get_21_WindowEx_Presenter(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).Presenter;
        }
        private object get_22_WindowEx_PresenterKind(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).PresenterKind;
        }
        private void set_22_WindowEx_PresenterKind(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).PresenterKind =(global::Microsoft.UI.Windowing.AppWindowPresenterKind) Value;
        }
        private object get_23_WindowEx_MaxHeight(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).MaxHeight;
        }
        private void set_23_WindowEx_MaxHeight(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).MaxHeight =(double) Value;
        }
        private object get_24_WindowEx_Backdrop(object instance)
        {
            return ((global::WinUIEx.WindowEx)instance).Backdrop;
        }
        private void set_24_WindowEx_Backdrop(object instance, object Value)
        {
            ((global::WinUIEx.WindowEx)instance).Backdrop =(global::WinUIEx.SystemBackdrop) Value;
        }
        private object get_25_TypeSelector_DefaultImageType(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).DefaultImageType;
        }
        private void set_25_TypeSelector_DefaultImageType(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).DefaultImageType =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_26_TypeSelector_DefaultImageType2(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).DefaultImageType2;
        }
        private void set_26_TypeSelector_DefaultImageType2(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).DefaultImageType2 =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_27_TypeSelector_BlurImageType(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).BlurImageType;
        }
        private void set_27_TypeSelector_BlurImageType(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).BlurImageType =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_28_TypeSelector_SystemImageType(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).SystemImageType;
        }
        private void set_28_TypeSelector_SystemImageType(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).SystemImageType =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_29_TypeSelector_UserImageType(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).UserImageType;
        }
        private void set_29_TypeSelector_UserImageType(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).UserImageType =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_30_TypeSelector_PlusImageType(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.TypeSelector)instance).PlusImageType;
        }
        private void set_30_TypeSelector_PlusImageType(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.TypeSelector)instance).PlusImageType =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_31_Interaction_Behaviors(object instance)
        {
            return global::Microsoft.Xaml.Interactivity.Interaction.GetBehaviors((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_31_Interaction_Behaviors(object instance, object Value)
        {
            global::Microsoft.Xaml.Interactivity.Interaction.SetBehaviors((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::Microsoft.Xaml.Interactivity.BehaviorCollection) Value);
        }
        private object get_32_CImage_Source(object instance)
        {
            return ((global::VoipLiteApp.Views.CImage)instance).Source;
        }
        private void set_32_CImage_Source(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.CImage)instance).Source =(string) Value;
        }
        private object get_33_CImage_Width(object instance)
        {
            return ((global::VoipLiteApp.Views.CImage)instance).Width;
        }
        private void set_33_CImage_Width(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.CImage)instance).Width =(double) Value;
        }
        private object get_34_CImage_Height(object instance)
        {
            return ((global::VoipLiteApp.Views.CImage)instance).Height;
        }
        private void set_34_CImage_Height(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.CImage)instance).Height =(double) Value;
        }
        private object get_35_CImage_Stretch(object instance)
        {
            return ((global::VoipLiteApp.Views.CImage)instance).Stretch;
        }
        private void set_35_CImage_Stretch(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.CImage)instance).Stretch =(global::Microsoft.UI.Xaml.Media.Stretch) Value;
        }
        private object get_36_Trigger_Actions(object instance)
        {
            return ((global::Microsoft.Xaml.Interactivity.Trigger)instance).Actions;
        }
        private object get_37_EventTriggerBehavior_EventName(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
        }
        private void set_37_EventTriggerBehavior_EventName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName =(string) Value;
        }
        private object get_38_EventTriggerBehavior_SourceObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
        }
        private void set_38_EventTriggerBehavior_SourceObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = Value;
        }
        private object get_39_Behavior_AssociatedObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactivity.Behavior)instance).AssociatedObject;
        }
        private object get_40_ChangePropertyAction_TargetObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).TargetObject;
        }
        private void set_40_ChangePropertyAction_TargetObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).TargetObject = Value;
        }
        private object get_41_ChangePropertyAction_PropertyName(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).PropertyName;
        }
        private void set_41_ChangePropertyAction_PropertyName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).PropertyName =(global::Microsoft.UI.Xaml.PropertyPath) Value;
        }
        private object get_42_ChangePropertyAction_Value(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).Value;
        }
        private void set_42_ChangePropertyAction_Value(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction)instance).Value = Value;
        }
        private object get_43_ProgressRing_IsActive(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive;
        }
        private void set_43_ProgressRing_IsActive(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive =(bool) Value;
        }
        private object get_44_ProgressRing_IsIndeterminate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate;
        }
        private void set_44_ProgressRing_IsIndeterminate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate =(bool) Value;
        }
        private object get_45_ProgressRing_Maximum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum;
        }
        private void set_45_ProgressRing_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum =(double) Value;
        }
        private object get_46_ProgressRing_Minimum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum;
        }
        private void set_46_ProgressRing_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum =(double) Value;
        }
        private object get_47_ProgressRing_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).TemplateSettings;
        }
        private object get_48_ProgressRing_Value(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value;
        }
        private void set_48_ProgressRing_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value =(double) Value;
        }
        private object get_49_ResourceManager_Uid(object instance)
        {
            return global::VoipLiteApp.Services.ResourceManager.GetUid((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_49_ResourceManager_Uid(object instance, object Value)
        {
            global::VoipLiteApp.Services.ResourceManager.SetUid((global::Microsoft.UI.Xaml.DependencyObject)instance, (string) Value);
        }
        private object get_50_TitleBarFull_CaptionButtonsStyle(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).CaptionButtonsStyle;
        }
        private void set_50_TitleBarFull_CaptionButtonsStyle(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).CaptionButtonsStyle =(global::CustomWindowLib.TitleBarFull.CaptionButtonsType) Value;
        }
        private object get_51_TitleBarFull_BtnPadding(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).BtnPadding;
        }
        private void set_51_TitleBarFull_BtnPadding(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).BtnPadding =(global::Microsoft.UI.Xaml.Thickness) Value;
        }
        private object get_52_TitleBarFull_MinBtnSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).MinBtnSource;
        }
        private void set_52_TitleBarFull_MinBtnSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).MinBtnSource =(string) Value;
        }
        private object get_53_TitleBarFull_MinBtnHoverSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).MinBtnHoverSource;
        }
        private void set_53_TitleBarFull_MinBtnHoverSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).MinBtnHoverSource =(string) Value;
        }
        private object get_54_TitleBarFull_Min2BtnSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).Min2BtnSource;
        }
        private void set_54_TitleBarFull_Min2BtnSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).Min2BtnSource =(string) Value;
        }
        private object get_55_TitleBarFull_Min2BtnHoverSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).Min2BtnHoverSource;
        }
        private void set_55_TitleBarFull_Min2BtnHoverSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).Min2BtnHoverSource =(string) Value;
        }
        private object get_56_TitleBarFull_MaxBtnSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).MaxBtnSource;
        }
        private void set_56_TitleBarFull_MaxBtnSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).MaxBtnSource =(string) Value;
        }
        private object get_57_TitleBarFull_MaxBtnHoverSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).MaxBtnHoverSource;
        }
        private void set_57_TitleBarFull_MaxBtnHoverSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).MaxBtnHoverSource =(string) Value;
        }
        private object get_58_TitleBarFull_CloseBtnSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).CloseBtnSource;
        }
        private void set_58_TitleBarFull_CloseBtnSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).CloseBtnSource =(string) Value;
        }
        private object get_59_TitleBarFull_CloseBtnHoverSource(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).CloseBtnHoverSource;
        }
        private void set_59_TitleBarFull_CloseBtnHoverSource(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).CloseBtnHoverSource =(string) Value;
        }
        private object get_60_TitleBarFull_SourceIcon(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).SourceIcon;
        }
        private void set_60_TitleBarFull_SourceIcon(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).SourceIcon =(global::Microsoft.UI.Xaml.Media.ImageSource) Value;
        }
        private object get_61_TitleBarFull_IsMaximized(object instance)
        {
            return ((global::CustomWindowLib.TitleBarFull)instance).IsMaximized;
        }
        private void set_61_TitleBarFull_IsMaximized(object instance, object Value)
        {
            ((global::CustomWindowLib.TitleBarFull)instance).IsMaximized =(bool) Value;
        }
        private object get_62_DataTriggerBehavior_Binding(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).Binding;
        }
        private void set_62_DataTriggerBehavior_Binding(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).Binding = Value;
        }
        private object get_63_DataTriggerBehavior_ComparisonCondition(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).ComparisonCondition;
        }
        private void set_63_DataTriggerBehavior_ComparisonCondition(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).ComparisonCondition =(global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType) Value;
        }
        private object get_64_DataTriggerBehavior_Value(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).Value;
        }
        private void set_64_DataTriggerBehavior_Value(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior)instance).Value = Value;
        }
        private object get_65_VoipToolBar_EndCall(object instance)
        {
            return ((global::VoipLiteApp.Views.Sub.VoipToolBar)instance).EndCall;
        }
        private void set_65_VoipToolBar_EndCall(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Sub.VoipToolBar)instance).EndCall =(global::System.Action) Value;
        }
        private object get_66_Thickness_Left(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Left;
        }
        private void set_66_Thickness_Left(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness instanceAsT = (global::Microsoft.UI.Xaml.Thickness)instance;
            instanceAsT.Left =(double) Value;
        }
        private object get_67_Thickness_Top(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Top;
        }
        private void set_67_Thickness_Top(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness instanceAsT = (global::Microsoft.UI.Xaml.Thickness)instance;
            instanceAsT.Top =(double) Value;
        }
        private object get_68_Thickness_Right(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Right;
        }
        private void set_68_Thickness_Right(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness instanceAsT = (global::Microsoft.UI.Xaml.Thickness)instance;
            instanceAsT.Right =(double) Value;
        }
        private object get_69_Thickness_Bottom(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Bottom;
        }
        private void set_69_Thickness_Bottom(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness instanceAsT = (global::Microsoft.UI.Xaml.Thickness)instance;
            instanceAsT.Bottom =(double) Value;
        }
        private object get_70_InterpreterSetLangPopup_Result(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.InterpreterSetLangPopup)instance).Result;
        }
        private object get_71_InterpreterSetLangPopup_SelectedLangPair(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.InterpreterSetLangPopup)instance).SelectedLangPair;
        }
        private object get_72_LastItemDataTemplateSelector_LastItem(object instance)
        {
            return ((global::VoipLiteApp.Views.LastItemDataTemplateSelector)instance).LastItem;
        }
        private void set_72_LastItemDataTemplateSelector_LastItem(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.LastItemDataTemplateSelector)instance).LastItem =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_73_LastItemDataTemplateSelector_OtherItem(object instance)
        {
            return ((global::VoipLiteApp.Views.LastItemDataTemplateSelector)instance).OtherItem;
        }
        private void set_73_LastItemDataTemplateSelector_OtherItem(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.LastItemDataTemplateSelector)instance).OtherItem =(global::Microsoft.UI.Xaml.DataTemplate) Value;
        }
        private object get_74_DialogBox_Result(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.DialogBox)instance).Result;
        }
        private void set_74_DialogBox_Result(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.DialogBox)instance).Result =(global::VoipLiteApp.Views.Main.DialogResult) Value;
        }
        private object get_75_DialogBox_EndAllParticipant(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.DialogBox)instance).EndAllParticipant;
        }
        private void set_75_DialogBox_EndAllParticipant(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Main.DialogBox)instance).EndAllParticipant =(bool) Value;
        }
        private object get_76_TransparentTintBackdrop_TintColor(object instance)
        {
            return ((global::WinUIEx.TransparentTintBackdrop)instance).TintColor;
        }
        private void set_76_TransparentTintBackdrop_TintColor(object instance, object Value)
        {
            ((global::WinUIEx.TransparentTintBackdrop)instance).TintColor =(global::Windows.UI.Color) Value;
        }
        private object get_77_CanvasSwapChainPanel_SwapChain(object instance)
        {
            return ((global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasSwapChainPanel)instance).SwapChain;
        }
        private void set_77_CanvasSwapChainPanel_SwapChain(object instance, object Value)
        {
            ((global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasSwapChainPanel)instance).SwapChain =(global::Microsoft.Graphics.Canvas.CanvasSwapChain) Value;
        }
        private object get_78_UniformGrid_Columns(object instance)
        {
            return ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Columns;
        }
        private void set_78_UniformGrid_Columns(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Columns =(int) Value;
        }
        private object get_79_UniformGrid_FirstColumn(object instance)
        {
            return ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).FirstColumn;
        }
        private void set_79_UniformGrid_FirstColumn(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).FirstColumn =(int) Value;
        }
        private object get_80_UniformGrid_Orientation(object instance)
        {
            return ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Orientation;
        }
        private void set_80_UniformGrid_Orientation(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Orientation =(global::Microsoft.UI.Xaml.Controls.Orientation) Value;
        }
        private object get_81_UniformGrid_Rows(object instance)
        {
            return ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Rows;
        }
        private void set_81_UniformGrid_Rows(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.UniformGrid)instance).Rows =(int) Value;
        }
        private object get_82_UniformGrid_AutoLayout(object instance)
        {
            return global::CommunityToolkit.WinUI.UI.Controls.UniformGrid.GetAutoLayout((global::Microsoft.UI.Xaml.FrameworkElement)instance);
        }
        private void set_82_UniformGrid_AutoLayout(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.UniformGrid.SetAutoLayout((global::Microsoft.UI.Xaml.FrameworkElement)instance, (global::System.Nullable<bool>) Value);
        }
        private object get_83_SingleCallToolBarLaunchView_EndCall(object instance)
        {
            return ((global::VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView)instance).EndCall;
        }
        private void set_83_SingleCallToolBarLaunchView_EndCall(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView)instance).EndCall =(global::System.Action) Value;
        }
        private object get_84_SingleCallToolBarLaunchView_AcceptCall(object instance)
        {
            return ((global::VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView)instance).AcceptCall;
        }
        private void set_84_SingleCallToolBarLaunchView_AcceptCall(object instance, object Value)
        {
            ((global::VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView)instance).AcceptCall =(global::System.Action) Value;
        }
        private object get_85_Toast_Type(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.Toast)instance).Type;
        }
        private object get_86_Toast_IsShowInCenter(object instance)
        {
            return ((global::VoipLiteApp.Views.Main.Toast)instance).IsShowInCenter;
        }
    }
}
