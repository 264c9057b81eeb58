/*
 * When auto-resize is on, sizes every screen in ScreenCollection, either to a fixed 160 by 90 tile
 * or to the full width with the height split among _maxNumScreenViewed screens. Any change to
 * AdvancedCollectionView raises RequestVideos.
 */
using Microsoft.UI.Dispatching;
using System;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.ViewModels.Media;

public class MediaListViewModel : MediaContainerBase
{
    /// <summary>
    /// -1 selects the fixed tile size; any other value is the number of screens sharing the height.
    /// </summary>
    private readonly int _maxNumScreenViewed;

    protected int widthItem;
    protected int heightItem;

    public Action RequestVideos { get; set; }
    public bool IsAutoResize { get; set; } = true;

    public MediaListViewModel(int maxNumScreenViewed)
    {
        widthItem = 160;
        heightItem = 90;

        _maxNumScreenViewed = maxNumScreenViewed;
        AdvancedCollectionView.VectorChanged += OnAdvancedCollectionVectorChanged;
    }

    public override void ResizeVoipScreen(double width, double height)
    {
        // With auto-resize off, neither the stored size nor the screens change here, though
        // ListViewSizeChanged still stores the size first.
        if (!IsAutoResize)
        {
            return;
        }

        Width = width;
        Height = height;
        foreach (var screen in ScreenCollection)
        {
            if(_maxNumScreenViewed == -1)
            {
                screen.ReSize(widthItem, heightItem);
            }
            else
            {
                // Height 600 with 3 viewed screens gives each screen 200.
                screen.ReSize(width, height / _maxNumScreenViewed);
            }
            
        }
    }

    public void ListViewSizeChanged(double width, double height)
    {
        Width = width;
        Height = height;
        ResizeVoipScreen(Width, Height);
    }

    private void OnAdvancedCollectionVectorChanged(object sender, Windows.Foundation.Collections.IVectorChangedEventArgs e)
    {
        RequestVideos?.Invoke();
    }
}
