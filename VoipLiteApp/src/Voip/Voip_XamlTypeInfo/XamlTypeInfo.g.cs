#pragma warning disable 1591

namespace Voip.Voip_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private void InitTypeTables()
        {
            _typeNameTable = new string[164];
            _typeNameTable[0] = "VoipLiteApp.Views.Resource.VideoScreenTemplate";
            _typeNameTable[1] = "Microsoft.UI.Xaml.ResourceDictionary";
            _typeNameTable[2] = "Object";
            _typeNameTable[3] = "VoipLiteApp.Views.Resource.CallVideoScreenTemplate";
            _typeNameTable[4] = "VoipLiteApp.Views.Resource.ShareVideoScreenTemplate";
            _typeNameTable[5] = "VoipLiteApp.Views.Resource.MoreMenuTemplate";
            _typeNameTable[6] = "Microsoft.UI.Xaml.Controls.XamlControlsResources";
            _typeNameTable[7] = "Boolean";
            _typeNameTable[8] = "Microsoft.UI.Xaml.Controls.ContentControl";
            _typeNameTable[9] = "VoipLiteApp.Views.Main.WindowBase";
            _typeNameTable[10] = "WinUIEx.WindowEx";
            _typeNameTable[11] = "Microsoft.UI.Xaml.Window";
            _typeNameTable[12] = "Double";
            _typeNameTable[13] = "String";
            _typeNameTable[14] = "Voip.Views.Main.CustomWindow";
            _typeNameTable[15] = "Microsoft.UI.Windowing.AppWindow";
            _typeNameTable[16] = "WinUIEx.Icon";
            _typeNameTable[17] = "WinUIEx.WindowState";
            _typeNameTable[18] = "System.Enum";
            _typeNameTable[19] = "System.ValueType";
            _typeNameTable[20] = "Microsoft.UI.Windowing.AppWindowPresenter";
            _typeNameTable[21] = "Microsoft.UI.Windowing.AppWindowPresenterKind";
            _typeNameTable[22] = "WinUIEx.SystemBackdrop";
            _typeNameTable[23] = "VoipLiteApp.Services.Converters.BooleanToVisibilityConverter";
            _typeNameTable[24] = "VoipLiteApp.Views.Main.TypeSelector";
            _typeNameTable[25] = "Microsoft.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[26] = "Microsoft.UI.Xaml.DataTemplate";
            _typeNameTable[27] = "VoipLiteApp.Views.CGrid";
            _typeNameTable[28] = "VoipLiteApp.Views.CursorGrid";
            _typeNameTable[29] = "Microsoft.UI.Xaml.Controls.Grid";
            _typeNameTable[30] = "Microsoft.UI.Xaml.Controls.Panel";
            _typeNameTable[31] = "Microsoft.Xaml.Interactivity.Interaction";
            _typeNameTable[32] = "Microsoft.Xaml.Interactivity.BehaviorCollection";
            _typeNameTable[33] = "Microsoft.UI.Xaml.DependencyObjectCollection";
            _typeNameTable[34] = "Microsoft.UI.Xaml.DependencyObject";
            _typeNameTable[35] = "VoipLiteApp.Views.CImage";
            _typeNameTable[36] = "Microsoft.UI.Xaml.Media.Stretch";
            _typeNameTable[37] = "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior";
            _typeNameTable[38] = "Microsoft.Xaml.Interactivity.Trigger";
            _typeNameTable[39] = "Microsoft.Xaml.Interactivity.Behavior";
            _typeNameTable[40] = "Microsoft.Xaml.Interactivity.ActionCollection";
            _typeNameTable[41] = "Microsoft.Xaml.Interactions.Core.ChangePropertyAction";
            _typeNameTable[42] = "Microsoft.UI.Xaml.PropertyPath";
            _typeNameTable[43] = "Microsoft.UI.Xaml.Controls.ProgressRing";
            _typeNameTable[44] = "Microsoft.UI.Xaml.Controls.Control";
            _typeNameTable[45] = "Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings";
            _typeNameTable[46] = "VoipLiteApp.Views.CButton";
            _typeNameTable[47] = "Microsoft.UI.Xaml.Controls.Button";
            _typeNameTable[48] = "VoipLiteApp.Services.ResourceManager";
            _typeNameTable[49] = "CustomWindowLib.TitleBarFull";
            _typeNameTable[50] = "Microsoft.UI.Xaml.Controls.UserControl";
            _typeNameTable[51] = "CustomWindowLib.TitleBarFull.CaptionButtonsType";
            _typeNameTable[52] = "Microsoft.UI.Xaml.Thickness";
            _typeNameTable[53] = "Microsoft.UI.Xaml.Media.ImageSource";
            _typeNameTable[54] = "Microsoft.Xaml.Interactions.Core.DataTriggerBehavior";
            _typeNameTable[55] = "Microsoft.Xaml.Interactions.Core.ComparisonConditionType";
            _typeNameTable[56] = "VoipLiteApp.Views.Main.BackgroundSettingView";
            _typeNameTable[57] = "VoipLiteApp.Views.Main.VoipViewBase";
            _typeNameTable[58] = "VoipLiteApp.Views.Sub.VoipToolBar";
            _typeNameTable[59] = "System.Action";
            _typeNameTable[60] = "System.MulticastDelegate";
            _typeNameTable[61] = "System.Delegate";
            _typeNameTable[62] = "VoipLiteApp.Views.CFontIcon";
            _typeNameTable[63] = "Microsoft.UI.Xaml.Controls.FontIcon";
            _typeNameTable[64] = "VoipLiteApp.Views.CToggleButton";
            _typeNameTable[65] = "Microsoft.UI.Xaml.Controls.Primitives.ToggleButton";
            _typeNameTable[66] = "VoipLiteApp.Views.Sub.MediaSwitchView";
            _typeNameTable[67] = "VoipLiteApp.Views.Main.Conference.ConferenceView";
            _typeNameTable[68] = "VoipLiteApp.Views.Main.Conference.InterpreterListView";
            _typeNameTable[69] = "VoipLiteApp.Views.Main.InterpreterSetLangPopup";
            _typeNameTable[70] = "Microsoft.UI.Xaml.Controls.ContentDialog";
            _typeNameTable[71] = "VoipLiteApp.Views.Main.DialogResult";
            _typeNameTable[72] = "System.Tuple`2<String, String>";
            _typeNameTable[73] = "VoipLiteApp.Services.Converters.InvertVisibilityConverter";
            _typeNameTable[74] = "Microsoft.UI.Xaml.Controls.CheckBox";
            _typeNameTable[75] = "VoipLiteApp.Views.CCheckBox";
            _typeNameTable[76] = "VoipLiteApp.Views.Main.Conference.InviteView";
            _typeNameTable[77] = "VoipLiteApp.Views.Sub.Conference.PreviewToolbarView";
            _typeNameTable[78] = "VoipLiteApp.Views.Main.Conference.PreviewView";
            _typeNameTable[79] = "VoipLiteApp.Views.LastItemDataTemplateSelector";
            _typeNameTable[80] = "VoipLiteApp.Views.Main.Conference.SetInterpreterView";
            _typeNameTable[81] = "VoipLiteApp.Views.Main.DialogBox";
            _typeNameTable[82] = "VoipLiteApp.Views.MainView";
            _typeNameTable[83] = "WinUIEx.TransparentTintBackdrop";
            _typeNameTable[84] = "WinUIEx.CompositionBrushBackdrop";
            _typeNameTable[85] = "Microsoft.UI.Xaml.Media.SystemBackdrop";
            _typeNameTable[86] = "Windows.UI.Color";
            _typeNameTable[87] = "Microsoft.Graphics.Canvas.UI.Xaml.CanvasSwapChainPanel";
            _typeNameTable[88] = "Microsoft.UI.Xaml.Controls.SwapChainPanel";
            _typeNameTable[89] = "Microsoft.Graphics.Canvas.CanvasSwapChain";
            _typeNameTable[90] = "Voip.Views.Main.MuteAllToolTip";
            _typeNameTable[91] = "VoipLiteApp.Views.Main.ParticipantsView";
            _typeNameTable[92] = "VoipLiteApp.Views.Main.ReactionView";
            _typeNameTable[93] = "CommunityToolkit.WinUI.UI.Controls.UniformGrid";
            _typeNameTable[94] = "Int32";
            _typeNameTable[95] = "Microsoft.UI.Xaml.Controls.Orientation";
            _typeNameTable[96] = "System.Nullable`1<Boolean>";
            _typeNameTable[97] = "Microsoft.UI.Xaml.FrameworkElement";
            _typeNameTable[98] = "VoipLiteApp.Views.Main.SShare.SelectSShareView";
            _typeNameTable[99] = "VoipLiteApp.Views.Main.SShare.SShareToolBar";
            _typeNameTable[100] = "VoipLiteApp.Views.Main.ScreenShare.WhiteBoardWindow";
            _typeNameTable[101] = "VoipLiteApp.Views.Main.SinglePreviewBase";
            _typeNameTable[102] = "VoipLiteApp.Views.Main.SingleCall.AudioSingleLaunchView";
            _typeNameTable[103] = "VoipLiteApp.Views.Main.SingleCall.SingleCallView";
            _typeNameTable[104] = "VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView";
            _typeNameTable[105] = "VoipLiteApp.Views.Main.SingleCall.VideoSingleLaunchView";
            _typeNameTable[106] = "VoipLiteApp.Views.Main.Toast";
            _typeNameTable[107] = "VoipLiteApp.Services.ToastManager.ToastType";
            _typeNameTable[108] = "VoipLiteApp.Views.Main.UserNameToolTip";
            _typeNameTable[109] = "VoipLiteApp.Views.Main.VoipLinkToast";
            _typeNameTable[110] = "VoipLiteApp.Views.Main.VoipMonitorView";
            _typeNameTable[111] = "VoipLiteApp.Services.Converters.InvertBooleanToVisibilityConverter";
            _typeNameTable[112] = "VoipLiteApp.Services.Converters.CornerRadiusConverter";
            _typeNameTable[113] = "Microsoft.UI.Xaml.Controls.PipsPager";
            _typeNameTable[114] = "Microsoft.UI.Xaml.Style";
            _typeNameTable[115] = "Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility";
            _typeNameTable[116] = "Microsoft.UI.Xaml.Controls.PipsPagerTemplateSettings";
            _typeNameTable[117] = "Microsoft.UI.Xaml.Controls.ToggleSwitch";
            _typeNameTable[118] = "Microsoft.UI.Xaml.Controls.Primitives.Thumb";
            _typeNameTable[119] = "Microsoft.UI.Xaml.Controls.ComboBoxItem";
            _typeNameTable[120] = "Microsoft.UI.Xaml.Controls.ComboBox";
            _typeNameTable[121] = "Microsoft.UI.Xaml.Controls.ImageIcon";
            _typeNameTable[122] = "Microsoft.UI.Xaml.Controls.IconElement";
            _typeNameTable[123] = "Microsoft.UI.Xaml.Controls.ListView";
            _typeNameTable[124] = "Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem";
            _typeNameTable[125] = "Microsoft.UI.Xaml.Controls.MenuFlyoutItem";
            _typeNameTable[126] = "Microsoft.UI.Xaml.Controls.FlipView";
            _typeNameTable[127] = "Microsoft.UI.Xaml.Controls.ItemsRepeater";
            _typeNameTable[128] = "Microsoft.UI.Xaml.Controls.Layout";
            _typeNameTable[129] = "Microsoft.UI.Xaml.Media.Brush";
            _typeNameTable[130] = "Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider";
            _typeNameTable[131] = "Microsoft.UI.Xaml.Controls.ItemsSourceView";
            _typeNameTable[132] = "Microsoft.UI.Xaml.Controls.StackLayout";
            _typeNameTable[133] = "Microsoft.UI.Xaml.Controls.VirtualizingLayout";
            _typeNameTable[134] = "Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation";
            _typeNameTable[135] = "Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem";
            _typeNameTable[136] = "VoipLiteApp.Views.CustomGrid";
            _typeNameTable[137] = "VoipLiteApp.Services.Converters.StretchTypeConverter";
            _typeNameTable[138] = "VoipLiteApp.Views.Resource.VideoTypeSelector";
            _typeNameTable[139] = "CommunityToolkit.WinUI.UI.UIElementExtensions";
            _typeNameTable[140] = "Microsoft.UI.Xaml.UIElement";
            _typeNameTable[141] = "Voip.Views.Sub.MediaScreen.ListView";
            _typeNameTable[142] = "VoipLiteApp.ViewModels.Media.MediaListNoCropViewModel";
            _typeNameTable[143] = "VoipLiteApp.ViewModels.MediaContainerBase";
            _typeNameTable[144] = "CommunityToolkit.Mvvm.ComponentModel.ObservableObject";
            _typeNameTable[145] = "System.Action`2<Object, Microsoft.UI.Xaml.Controls.ItemClickEventArgs>";
            _typeNameTable[146] = "VoipLiteApp.Views.Sub.SpeakerView";
            _typeNameTable[147] = "Microsoft.UI.Xaml.Controls.Page";
            _typeNameTable[148] = "CommunityToolkit.WinUI.UI.Converters.BoolToVisibilityConverter";
            _typeNameTable[149] = "CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter";
            _typeNameTable[150] = "VoipLiteApp.Views.Sub.MediaScreen.SShareView";
            _typeNameTable[151] = "VoipLiteApp.Views.Sub.SSListView";
            _typeNameTable[152] = "VoipLiteApp.Views.Sub.SSMiniView";
            _typeNameTable[153] = "VoipLiteApp.Views.Sub.SSSpeakerView";
            _typeNameTable[154] = "VoipLiteApp.Views.CustomFlipView";
            _typeNameTable[155] = "Microsoft.UI.Xaml.Controls.ItemsControl";
            _typeNameTable[156] = "VoipLiteApp.Views.Sub.TitleView";
            _typeNameTable[157] = "Microsoft.UI.Xaml.Controls.WebView2";
            _typeNameTable[158] = "Microsoft.Web.WebView2.Core.CoreWebView2";
            _typeNameTable[159] = "System.Uri";
            _typeNameTable[160] = "Voip.Views.Sub.MediaScreen.WhiteBoardView";
            _typeNameTable[161] = "Microsoft.UI.Xaml.Controls.ToolTip";
            _typeNameTable[162] = "Microsoft.UI.Xaml.Controls.TreeViewNode";
            _typeNameTable[163] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>";

            _typeTable = new global::System.Type[164];
            _typeTable[0] = typeof(global::VoipLiteApp.Views.Resource.VideoScreenTemplate);
            _typeTable[1] = typeof(global::Microsoft.UI.Xaml.ResourceDictionary);
            _typeTable[2] = typeof(global::System.Object);
            _typeTable[3] = typeof(global::VoipLiteApp.Views.Resource.CallVideoScreenTemplate);
            _typeTable[4] = typeof(global::VoipLiteApp.Views.Resource.ShareVideoScreenTemplate);
            _typeTable[5] = typeof(global::VoipLiteApp.Views.Resource.MoreMenuTemplate);
            _typeTable[6] = typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources);
            _typeTable[7] = typeof(global::System.Boolean);
            _typeTable[8] = typeof(global::Microsoft.UI.Xaml.Controls.ContentControl);
            _typeTable[9] = typeof(global::VoipLiteApp.Views.Main.WindowBase);
            _typeTable[10] = typeof(global::WinUIEx.WindowEx);
            _typeTable[11] = typeof(global::Microsoft.UI.Xaml.Window);
            _typeTable[12] = typeof(global::System.Double);
            _typeTable[13] = typeof(global::System.String);
            _typeTable[14] = typeof(global::Voip.Views.Main.CustomWindow);
            _typeTable[15] = typeof(global::Microsoft.UI.Windowing.AppWindow);
            _typeTable[16] = typeof(global::WinUIEx.Icon);
            _typeTable[17] = typeof(global::WinUIEx.WindowState);
            _typeTable[18] = typeof(global::System.Enum);
            _typeTable[19] = typeof(global::System.ValueType);
            _typeTable[20] = typeof(global::Microsoft.UI.Windowing.AppWindowPresenter);
            _typeTable[21] = typeof(global::Microsoft.UI.Windowing.AppWindowPresenterKind);
            _typeTable[22] = typeof(global::WinUIEx.SystemBackdrop);
            _typeTable[23] = typeof(global::VoipLiteApp.Services.Converters.BooleanToVisibilityConverter);
            _typeTable[24] = typeof(global::VoipLiteApp.Views.Main.TypeSelector);
            _typeTable[25] = typeof(global::Microsoft.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[26] = typeof(global::Microsoft.UI.Xaml.DataTemplate);
            _typeTable[27] = typeof(global::VoipLiteApp.Views.CGrid);
            _typeTable[28] = typeof(global::VoipLiteApp.Views.CursorGrid);
            _typeTable[29] = typeof(global::Microsoft.UI.Xaml.Controls.Grid);
            _typeTable[30] = typeof(global::Microsoft.UI.Xaml.Controls.Panel);
            _typeTable[31] = typeof(global::Microsoft.Xaml.Interactivity.Interaction);
            _typeTable[32] = typeof(global::Microsoft.Xaml.Interactivity.BehaviorCollection);
            _typeTable[33] = typeof(global::Microsoft.UI.Xaml.DependencyObjectCollection);
            _typeTable[34] = typeof(global::Microsoft.UI.Xaml.DependencyObject);
            _typeTable[35] = typeof(global::VoipLiteApp.Views.CImage);
            _typeTable[36] = typeof(global::Microsoft.UI.Xaml.Media.Stretch);
            _typeTable[37] = typeof(global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior);
            _typeTable[38] = typeof(global::Microsoft.Xaml.Interactivity.Trigger);
            _typeTable[39] = typeof(global::Microsoft.Xaml.Interactivity.Behavior);
            _typeTable[40] = typeof(global::Microsoft.Xaml.Interactivity.ActionCollection);
            _typeTable[41] = typeof(global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction);
            _typeTable[42] = typeof(global::Microsoft.UI.Xaml.PropertyPath);
            _typeTable[43] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing);
            _typeTable[44] = typeof(global::Microsoft.UI.Xaml.Controls.Control);
            _typeTable[45] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings);
            _typeTable[46] = typeof(global::VoipLiteApp.Views.CButton);
            _typeTable[47] = typeof(global::Microsoft.UI.Xaml.Controls.Button);
            _typeTable[48] = typeof(global::VoipLiteApp.Services.ResourceManager);
            _typeTable[49] = typeof(global::CustomWindowLib.TitleBarFull);
            _typeTable[50] = typeof(global::Microsoft.UI.Xaml.Controls.UserControl);
            _typeTable[51] = typeof(global::CustomWindowLib.TitleBarFull.CaptionButtonsType);
            _typeTable[52] = typeof(global::Microsoft.UI.Xaml.Thickness);
            _typeTable[53] = typeof(global::Microsoft.UI.Xaml.Media.ImageSource);
            _typeTable[54] = typeof(global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior);
            _typeTable[55] = typeof(global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType);
            _typeTable[56] = typeof(global::VoipLiteApp.Views.Main.BackgroundSettingView);
            _typeTable[57] = typeof(global::VoipLiteApp.Views.Main.VoipViewBase);
            _typeTable[58] = typeof(global::VoipLiteApp.Views.Sub.VoipToolBar);
            _typeTable[59] = typeof(global::System.Action);
            _typeTable[60] = typeof(global::System.MulticastDelegate);
            _typeTable[61] = typeof(global::System.Delegate);
            _typeTable[62] = typeof(global::VoipLiteApp.Views.CFontIcon);
            _typeTable[63] = typeof(global::Microsoft.UI.Xaml.Controls.FontIcon);
            _typeTable[64] = typeof(global::VoipLiteApp.Views.CToggleButton);
            _typeTable[65] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton);
            _typeTable[66] = typeof(global::VoipLiteApp.Views.Sub.MediaSwitchView);
            _typeTable[67] = typeof(global::VoipLiteApp.Views.Main.Conference.ConferenceView);
            _typeTable[68] = typeof(global::VoipLiteApp.Views.Main.Conference.InterpreterListView);
            _typeTable[69] = typeof(global::VoipLiteApp.Views.Main.InterpreterSetLangPopup);
            _typeTable[70] = typeof(global::Microsoft.UI.Xaml.Controls.ContentDialog);
            _typeTable[71] = typeof(global::VoipLiteApp.Views.Main.DialogResult);
            _typeTable[72] = typeof(global::System.Tuple<string, string>);
            _typeTable[73] = typeof(global::VoipLiteApp.Services.Converters.InvertVisibilityConverter);
            _typeTable[74] = typeof(global::Microsoft.UI.Xaml.Controls.CheckBox);
            _typeTable[75] = typeof(global::VoipLiteApp.Views.CCheckBox);
            _typeTable[76] = typeof(global::VoipLiteApp.Views.Main.Conference.InviteView);
            _typeTable[77] = typeof(global::VoipLiteApp.Views.Sub.Conference.PreviewToolbarView);
            _typeTable[78] = typeof(global::VoipLiteApp.Views.Main.Conference.PreviewView);
            _typeTable[79] = typeof(global::VoipLiteApp.Views.LastItemDataTemplateSelector);
            _typeTable[80] = typeof(global::VoipLiteApp.Views.Main.Conference.SetInterpreterView);
            _typeTable[81] = typeof(global::VoipLiteApp.Views.Main.DialogBox);
            _typeTable[82] = typeof(global::VoipLiteApp.Views.MainView);
            _typeTable[83] = typeof(global::WinUIEx.TransparentTintBackdrop);
            _typeTable[84] = typeof(global::WinUIEx.CompositionBrushBackdrop);
            _typeTable[85] = typeof(global::Microsoft.UI.Xaml.Media.SystemBackdrop);
            _typeTable[86] = typeof(global::Windows.UI.Color);
            _typeTable[87] = typeof(global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasSwapChainPanel);
            _typeTable[88] = typeof(global::Microsoft.UI.Xaml.Controls.SwapChainPanel);
            _typeTable[89] = typeof(global::Microsoft.Graphics.Canvas.CanvasSwapChain);
            _typeTable[90] = typeof(global::Voip.Views.Main.MuteAllToolTip);
            _typeTable[91] = typeof(global::VoipLiteApp.Views.Main.ParticipantsView);
            _typeTable[92] = typeof(global::VoipLiteApp.Views.Main.ReactionView);
            _typeTable[93] = typeof(global::CommunityToolkit.WinUI.UI.Controls.UniformGrid);
            _typeTable[94] = typeof(global::System.Int32);
            _typeTable[95] = typeof(global::Microsoft.UI.Xaml.Controls.Orientation);
            _typeTable[96] = typeof(global::System.Nullable<global::System.Boolean>);
            _typeTable[97] = typeof(global::Microsoft.UI.Xaml.FrameworkElement);
            _typeTable[98] = typeof(global::VoipLiteApp.Views.Main.SShare.SelectSShareView);
            _typeTable[99] = typeof(global::VoipLiteApp.Views.Main.SShare.SShareToolBar);
            _typeTable[100] = typeof(global::VoipLiteApp.Views.Main.ScreenShare.WhiteBoardWindow);
            _typeTable[101] = typeof(global::VoipLiteApp.Views.Main.SinglePreviewBase);
            _typeTable[102] = typeof(global::VoipLiteApp.Views.Main.SingleCall.AudioSingleLaunchView);
            _typeTable[103] = typeof(global::VoipLiteApp.Views.Main.SingleCall.SingleCallView);
            _typeTable[104] = typeof(global::VoipLiteApp.Views.Sub.SingleCall.SingleCallToolBarLaunchView);
            _typeTable[105] = typeof(global::VoipLiteApp.Views.Main.SingleCall.VideoSingleLaunchView);
            _typeTable[106] = typeof(global::VoipLiteApp.Views.Main.Toast);
            _typeTable[107] = typeof(global::VoipLiteApp.Services.ToastManager.ToastType);
            _typeTable[108] = typeof(global::VoipLiteApp.Views.Main.UserNameToolTip);
            _typeTable[109] = typeof(global::VoipLiteApp.Views.Main.VoipLinkToast);
            _typeTable[110] = typeof(global::VoipLiteApp.Views.Main.VoipMonitorView);
            _typeTable[111] = typeof(global::VoipLiteApp.Services.Converters.InvertBooleanToVisibilityConverter);
            _typeTable[112] = typeof(global::VoipLiteApp.Services.Converters.CornerRadiusConverter);
            _typeTable[113] = typeof(global::Microsoft.UI.Xaml.Controls.PipsPager);
            _typeTable[114] = typeof(global::Microsoft.UI.Xaml.Style);
            _typeTable[115] = typeof(global::Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility);
            _typeTable[116] = typeof(global::Microsoft.UI.Xaml.Controls.PipsPagerTemplateSettings);
            _typeTable[117] = typeof(global::Microsoft.UI.Xaml.Controls.ToggleSwitch);
            _typeTable[118] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.Thumb);
            _typeTable[119] = typeof(global::Microsoft.UI.Xaml.Controls.ComboBoxItem);
            _typeTable[120] = typeof(global::Microsoft.UI.Xaml.Controls.ComboBox);
            _typeTable[121] = typeof(global::Microsoft.UI.Xaml.Controls.ImageIcon);
            _typeTable[122] = typeof(global::Microsoft.UI.Xaml.Controls.IconElement);
            _typeTable[123] = typeof(global::Microsoft.UI.Xaml.Controls.ListView);
            _typeTable[124] = typeof(global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem);
            _typeTable[125] = typeof(global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem);
            _typeTable[126] = typeof(global::Microsoft.UI.Xaml.Controls.FlipView);
            _typeTable[127] = typeof(global::Microsoft.UI.Xaml.Controls.ItemsRepeater);
            _typeTable[128] = typeof(global::Microsoft.UI.Xaml.Controls.Layout);
            _typeTable[129] = typeof(global::Microsoft.UI.Xaml.Media.Brush);
            _typeTable[130] = typeof(global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider);
            _typeTable[131] = typeof(global::Microsoft.UI.Xaml.Controls.ItemsSourceView);
            _typeTable[132] = typeof(global::Microsoft.UI.Xaml.Controls.StackLayout);
            _typeTable[133] = typeof(global::Microsoft.UI.Xaml.Controls.VirtualizingLayout);
            _typeTable[134] = typeof(global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation);
            _typeTable[135] = typeof(global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem);
            _typeTable[136] = typeof(global::VoipLiteApp.Views.CustomGrid);
            _typeTable[137] = typeof(global::VoipLiteApp.Services.Converters.StretchTypeConverter);
            _typeTable[138] = typeof(global::VoipLiteApp.Views.Resource.VideoTypeSelector);
            _typeTable[139] = typeof(global::CommunityToolkit.WinUI.UI.UIElementExtensions);
            _typeTable[140] = typeof(global::Microsoft.UI.Xaml.UIElement);
            _typeTable[141] = typeof(global::Voip.Views.Sub.MediaScreen.ListView);
            _typeTable[142] = typeof(global::VoipLiteApp.ViewModels.Media.MediaListNoCropViewModel);
            _typeTable[143] = typeof(global::VoipLiteApp.ViewModels.MediaContainerBase);
            _typeTable[144] = typeof(global::CommunityToolkit.Mvvm.ComponentModel.ObservableObject);
            _typeTable[145] = typeof(global::System.Action<object, Microsoft.UI.Xaml.Controls.ItemClickEventArgs>);
            _typeTable[146] = typeof(global::VoipLiteApp.Views.Sub.SpeakerView);
            _typeTable[147] = typeof(global::Microsoft.UI.Xaml.Controls.Page);
            _typeTable[148] = typeof(global::CommunityToolkit.WinUI.UI.Converters.BoolToVisibilityConverter);
            _typeTable[149] = typeof(global::CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter);
            _typeTable[150] = typeof(global::VoipLiteApp.Views.Sub.MediaScreen.SShareView);
            _typeTable[151] = typeof(global::VoipLiteApp.Views.Sub.SSListView);
            _typeTable[152] = typeof(global::VoipLiteApp.Views.Sub.SSMiniView);
            _typeTable[153] = typeof(global::VoipLiteApp.Views.Sub.SSSpeakerView);
            _typeTable[154] = typeof(global::VoipLiteApp.Views.CustomFlipView);
            _typeTable[155] = typeof(global::Microsoft.UI.Xaml.Controls.ItemsControl);
            _typeTable[156] = typeof(global::VoipLiteApp.Views.Sub.TitleView);
            _typeTable[157] = typeof(global::Microsoft.UI.Xaml.Controls.WebView2);
            _typeTable[158] = typeof(global::Microsoft.Web.WebView2.Core.CoreWebView2);
            _typeTable[159] = typeof(global::System.Uri);
            _typeTable[160] = typeof(global::Voip.Views.Sub.MediaScreen.WhiteBoardView);
            _typeTable[161] = typeof(global::Microsoft.UI.Xaml.Controls.ToolTip);
            _typeTable[162] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode);
            _typeTable[163] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>);
        }

        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeNameTable.Length; i++)
            {
                if (global::System.StringComparer.Ordinal.Equals(_typeNameTable[i], typeName))
                {
                    return i;
                }
            }
            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        private object Activate_0_VideoScreenTemplate() { return new global::VoipLiteApp.Views.Resource.VideoScreenTemplate(); }
        private object Activate_3_CallVideoScreenTemplate() { return new global::VoipLiteApp.Views.Resource.CallVideoScreenTemplate(); }
        private object Activate_4_ShareVideoScreenTemplate() { return new global::VoipLiteApp.Views.Resource.ShareVideoScreenTemplate(); }
        private object Activate_5_MoreMenuTemplate() { return new global::VoipLiteApp.Views.Resource.MoreMenuTemplate(); }
        private object Activate_6_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources(); }
        private object Activate_10_WindowEx() { return new global::WinUIEx.WindowEx(); }
        private object Activate_14_CustomWindow() { return new global::Voip.Views.Main.CustomWindow(); }
        private object Activate_23_BooleanToVisibilityConverter() { return new global::VoipLiteApp.Services.Converters.BooleanToVisibilityConverter(); }
        private object Activate_24_TypeSelector() { return new global::VoipLiteApp.Views.Main.TypeSelector(); }
        private object Activate_27_CGrid() { return new global::VoipLiteApp.Views.CGrid(); }
    }
}

#pragma warning restore 1591
