/*
 * Code-behind for a XAML resource dictionary of video screen templates. It detaches swap chain
 * panels on unload, and a selector picks the call or screen-share template by view model type.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace VoipLiteApp.Views.Resource;

public sealed partial class VideoScreenTemplate : ResourceDictionary
{
    public VideoScreenTemplate()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Handles unloading of a swap chain panel. Senders of any other type are ignored, and the
    /// panel's swap chain reference is cleared.
    /// </summary>
    private void CanvasSwapChain_Unloaded(object sender, RoutedEventArgs e)
    {
        var element = sender as Microsoft.Graphics.Canvas.UI.Xaml.CanvasSwapChainPanel;
        if (element != null)
        {
            element.RemoveFromVisualTree();
            element.SwapChain = null;
        }
    }
}

public class VideoTypeSelector : DataTemplateSelector
{
    public DataTemplate CallVideoScreenType { get; set; }
    public DataTemplate ShareVideoScreenType { get; set; }

    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        // Any item that matches neither view model type, including null, falls back to the call
        // template.
        return item switch
        {
            ViewModels.CallVideoScreenViewModel => CallVideoScreenType,
            ViewModels.ScreenShare.ShareVideoScreenViewModel => ShareVideoScreenType,
            _ => CallVideoScreenType,
        };
    }
}
