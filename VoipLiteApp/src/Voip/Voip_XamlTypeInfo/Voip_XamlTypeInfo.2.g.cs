namespace Voip.Voip_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private object get_87_Toast_IsClosed(object instance) {
            return ((global::VoipLiteApp.Views.Main.Toast)instance).IsClosed;
        }
        private object get_88_Toast_ContentLoaded(object instance) {
            return ((global::VoipLiteApp.Views.Main.Toast)instance).ContentLoaded;
        }
        private void set_88_Toast_ContentLoaded(object instance, object Value) {
            ((global::VoipLiteApp.Views.Main.Toast)instance).ContentLoaded = (global::System.Action)Value;
        }
        private object get_89_VoipLinkToast_CopyMeetingInfoAction(object instance) {
            return ((global::VoipLiteApp.Views.Main.VoipLinkToast)instance).CopyMeetingInfoAction;
        }
        private void set_89_VoipLinkToast_CopyMeetingInfoAction(object instance, object Value) {
            ((global::VoipLiteApp.Views.Main.VoipLinkToast)instance).CopyMeetingInfoAction = (global::System.Action)Value;
        }
        private object get_90_VoipLinkToast_MeetingTitle(object instance) {
            return ((global::VoipLiteApp.Views.Main.VoipLinkToast)instance).MeetingTitle;
        }
        private object get_91_PipsPager_PreviousButtonStyle(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonStyle;
        }
        private void set_91_PipsPager_PreviousButtonStyle(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_92_PipsPager_NextButtonStyle(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonStyle;
        }
        private void set_92_PipsPager_NextButtonStyle(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_93_PipsPager_SelectedPipStyle(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPipStyle;
        }
        private void set_93_PipsPager_SelectedPipStyle(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPipStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_94_PipsPager_NormalPipStyle(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NormalPipStyle;
        }
        private void set_94_PipsPager_NormalPipStyle(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NormalPipStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_95_PipsPager_MaxVisiblePips(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).MaxVisiblePips;
        }
        private void set_95_PipsPager_MaxVisiblePips(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).MaxVisiblePips = (int)Value;
        }
        private object get_96_PipsPager_NextButtonVisibility(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonVisibility;
        }
        private void set_96_PipsPager_NextButtonVisibility(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonVisibility = (global::Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility)Value;
        }
        private object get_97_PipsPager_NumberOfPages(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NumberOfPages;
        }
        private void set_97_PipsPager_NumberOfPages(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NumberOfPages = (int)Value;
        }
        private object get_98_PipsPager_Orientation(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).Orientation;
        }
        private void set_98_PipsPager_Orientation(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }
        private object get_99_PipsPager_PreviousButtonVisibility(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonVisibility;
        }
        private void set_99_PipsPager_PreviousButtonVisibility(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonVisibility = (global::Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility)Value;
        }
        private object get_100_PipsPager_SelectedPageIndex(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPageIndex;
        }
        private void set_100_PipsPager_SelectedPageIndex(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPageIndex = (int)Value;
        }
        private object get_101_PipsPager_TemplateSettings(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).TemplateSettings;
        }
        private object get_102_ImageIcon_Source(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ImageIcon)instance).Source;
        }
        private void set_102_ImageIcon_Source(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ImageIcon)instance).Source = (global::Microsoft.UI.Xaml.Media.ImageSource)Value;
        }
        private object get_103_ItemsRepeater_ItemTemplate(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTemplate;
        }
        private void set_103_ItemsRepeater_ItemTemplate(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTemplate = (global::System.Object)Value;
        }
        private object get_104_ItemsRepeater_ItemsSource(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSource;
        }
        private void set_104_ItemsRepeater_ItemsSource(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSource = (global::System.Object)Value;
        }
        private object get_105_ItemsRepeater_Layout(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Layout;
        }
        private void set_105_ItemsRepeater_Layout(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Layout = (global::Microsoft.UI.Xaml.Controls.Layout)Value;
        }
        private object get_106_ItemsRepeater_Background(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Background;
        }
        private void set_106_ItemsRepeater_Background(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Background = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }
        private object get_107_ItemsRepeater_HorizontalCacheLength(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).HorizontalCacheLength;
        }
        private void set_107_ItemsRepeater_HorizontalCacheLength(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).HorizontalCacheLength = (double)Value;
        }
        private object get_108_ItemsRepeater_ItemTransitionProvider(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider;
        }
        private void set_108_ItemsRepeater_ItemTransitionProvider(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider = (global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider)Value;
        }
        private object get_109_ItemsRepeater_ItemsSourceView(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSourceView;
        }
        private object get_110_ItemsRepeater_VerticalCacheLength(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength;
        }
        private void set_110_ItemsRepeater_VerticalCacheLength(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength = (double)Value;
        }
        private object get_111_StackLayout_Orientation(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation;
        }
        private void set_111_StackLayout_Orientation(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }
        private object get_112_StackLayout_Spacing(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing;
        }
        private void set_112_StackLayout_Spacing(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing = (double)Value;
        }
        private object get_113_Layout_IndexBasedLayoutOrientation(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.Layout)instance).IndexBasedLayoutOrientation;
        }
        private object get_114_VideoTypeSelector_CallVideoScreenType(object instance) {
            return ((global::VoipLiteApp.Views.Resource.VideoTypeSelector)instance).CallVideoScreenType;
        }
        private void set_114_VideoTypeSelector_CallVideoScreenType(object instance, object Value) {
            ((global::VoipLiteApp.Views.Resource.VideoTypeSelector)instance).CallVideoScreenType = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_115_VideoTypeSelector_ShareVideoScreenType(object instance) {
            return ((global::VoipLiteApp.Views.Resource.VideoTypeSelector)instance).ShareVideoScreenType;
        }
        private void set_115_VideoTypeSelector_ShareVideoScreenType(object instance, object Value) {
            ((global::VoipLiteApp.Views.Resource.VideoTypeSelector)instance).ShareVideoScreenType = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_116_UIElementExtensions_ClipToBounds(object instance) {
            return global::CommunityToolkit.WinUI.UI.UIElementExtensions.GetClipToBounds((global::Microsoft.UI.Xaml.UIElement)instance);
        }
        private void set_116_UIElementExtensions_ClipToBounds(object instance, object Value) {
            global::CommunityToolkit.WinUI.UI.UIElementExtensions.SetClipToBounds((global::Microsoft.UI.Xaml.UIElement)instance, (bool)Value);
        }
        private object get_117_ListView_ViewModel(object instance) {
            return ((global::Voip.Views.Sub.MediaScreen.ListView)instance).ViewModel;
        }
        private void set_117_ListView_ViewModel(object instance, object Value) {
            ((global::Voip.Views.Sub.MediaScreen.ListView)instance).ViewModel = (global::VoipLiteApp.ViewModels.Media.MediaListNoCropViewModel)Value;
        }
        private object get_118_ListView_ItemClick(object instance) {
            return ((global::Voip.Views.Sub.MediaScreen.ListView)instance).ItemClick;
        }
        private void set_118_ListView_ItemClick(object instance, object Value) {
            ((global::Voip.Views.Sub.MediaScreen.ListView)instance).ItemClick = (global::System.Action<global::System.Object, global::Microsoft.UI.Xaml.Controls.ItemClickEventArgs>)Value;
        }
        private object get_119_BoolToObjectConverter_TrueValue(object instance) {
            return ((global::CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter)instance).TrueValue;
        }
        private void set_119_BoolToObjectConverter_TrueValue(object instance, object Value) {
            ((global::CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter)instance).TrueValue = Value;
        }
        private object get_120_BoolToObjectConverter_FalseValue(object instance) {
            return ((global::CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter)instance).FalseValue;
        }
        private void set_120_BoolToObjectConverter_FalseValue(object instance, object Value) {
            ((global::CommunityToolkit.WinUI.UI.Converters.BoolToObjectConverter)instance).FalseValue = Value;
        }
        private object get_121_WebView2_DefaultBackgroundColor(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).DefaultBackgroundColor;
        }
        private void set_121_WebView2_DefaultBackgroundColor(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).DefaultBackgroundColor = (global::Windows.UI.Color)Value;
        }
        private object get_122_WebView2_CanGoBack(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).CanGoBack;
        }
        private void set_122_WebView2_CanGoBack(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).CanGoBack = (bool)Value;
        }
        private object get_123_WebView2_CanGoForward(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).CanGoForward;
        }
        private void set_123_WebView2_CanGoForward(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).CanGoForward = (bool)Value;
        }
        private object get_124_WebView2_CoreWebView2(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).CoreWebView2;
        }
        private object get_125_WebView2_Source(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).Source;
        }
        private void set_125_WebView2_Source(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.WebView2)instance).Source = (global::System.Uri)Value;
        }
        private object get_126_TreeViewNode_Children(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Children;
        }
        private object get_127_TreeViewNode_Content(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Content;
        }
        private void set_127_TreeViewNode_Content(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Content = (global::System.Object)Value;
        }
        private object get_128_TreeViewNode_Depth(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Depth;
        }
        private object get_129_TreeViewNode_HasChildren(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasChildren;
        }
        private object get_130_TreeViewNode_HasUnrealizedChildren(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasUnrealizedChildren;
        }
        private void set_130_TreeViewNode_HasUnrealizedChildren(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasUnrealizedChildren = (bool)Value;
        }
        private object get_131_TreeViewNode_IsExpanded(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).IsExpanded;
        }
        private void set_131_TreeViewNode_IsExpanded(object instance, object Value) {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).IsExpanded = (bool)Value;
        }
        private object get_132_TreeViewNode_Parent(object instance) {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Parent;
        }
    }
}
