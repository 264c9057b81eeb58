/*
 * Lays out one page of video screens as a grid of equal 16:9 tiles that fit the available area.
 * Any change to ScreenCollection re-runs ResizeVoipScreen with the last margin choice. That method
 * picks a grid (square-ish on page 0, fixed 4x4 on other pages), sizes every tile and shifts the
 * screens of a partly filled last row through PosX. It then reports rows, columns and page index
 * through UpdateLayoutRowAndCol.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Voip.Services.Messages;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.ViewModels
{
    public class MediaGalleryPageModel : ObservableObject
    {
        private Visibility _visibility;
        private Thickness _margin;
        private double _width;
        private double _height;
        
        private readonly int _pageIndex;

        /// <summary>
        /// Holds the addMargin flag of the last ResizeVoipScreen call that passed the size check,
        /// so relayouts caused by collection changes keep the same horizontal margin.
        /// </summary>
        private bool _addMargin;
        public int NumScreen => ScreenCollection.Count;

        public double VoipWidth{ get; set; }
        public double VoipHeight{ get; set; }
        public double ColumnSpacing{ get; set; }
        public double RowSpacing{ get; set; }
        public Action<int, int, int> UpdateLayoutRowAndCol { get; set; }

        public bool IsFull()
        {
            // A page holds at most 16 screens, which matches the 4x4 grid used for pages after the
            // first.
            return NumScreen == 16;
        }
        private ObservableCollection<IVideoScreen> _screenCollection = new();
        
        public MediaGalleryPageModel(int pageIndex)
        {
            _pageIndex = pageIndex;
            Margin = new Thickness(20, 0, 20, 0);
            ScreenCollection.CollectionChanged -= OnScreenCollectionChanged;
            ScreenCollection.CollectionChanged += OnScreenCollectionChanged;
        }

        private void OnScreenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResizeVoipScreen(_addMargin);
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set { SetProperty(ref _visibility, value); }
        }
        
        public Thickness Margin
        {
            get { return _margin; }
            set { SetProperty(ref _margin, value); }
        }

        public double Width
        {
            get { return _width; }
            set { SetProperty(ref _width, value); }
        }

        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        public ObservableCollection<IVideoScreen> ScreenCollection
        {
            get { return _screenCollection; }
            set { SetProperty(ref _screenCollection, value); }
        }
        
        private bool VoipSizeIsValid()
        {
            // Layout is skipped until both VoipWidth and VoipHeight are non-zero, so screens added
            // before sizing keep their previous size.
            if (VoipHeight == 0 || VoipWidth == 0)
                return false;
            return true;
        }

        private void CalculateColsRowsOfLayout(ref int cols, ref int rows)
        {
            if (_pageIndex == 0)
            {
                // Page 0 grows with its screen count: 5 screens give cols = ceil(sqrt 5) = 3 and
                // rows = ceil(5/3) = 2. An empty page gives 0 columns, which ResizeVoipScreen
                // treats as nothing to lay out.
                cols = (int)Math.Ceiling(Math.Sqrt(ScreenCollection.Count));
                rows = (int)Math.Ceiling(ScreenCollection.Count/(double)cols);
            }
            else
            {
                cols = 4;
                rows = 4;
            }
        }

        public void ResizeVoipScreen(bool addMargin = false)
        {
            int cols = 0, rows = 0;
            if (!VoipSizeIsValid()) return;
            // Stored only after the size check, so an early return leaves the previous margin
            // choice in place.
            _addMargin = addMargin;
            CalculateColsRowsOfLayout(ref cols, ref rows);
            if (cols == 0 || rows == 0)
                return;
            double cellMaxAspectRatio = 1280.0 / 720;
            var tileWidth = (VoipWidth - (cols - 1) * ColumnSpacing) / cols;
            var tileHeight = (VoipHeight - (rows - 1) * RowSpacing) / rows;
            if (addMargin)
            {
                // With a margin, only the width loses Margin.Left on both sides (40 with the
                // constructor's default); the height is unchanged.
                tileWidth = (VoipWidth - Margin.Left*2 - (cols - 1)*ColumnSpacing)/cols;
            }
            // One axis is shrunk to reach exactly 16:9. With a 1000x600 area, no spacing and a 2x2
            // grid, the raw 500x300 tile is narrower than 1280/720, so its height becomes 281.25,
            // giving Width 1000 and Height 562.5.
            if (tileWidth / tileHeight < cellMaxAspectRatio)
            {
                tileHeight = tileWidth / cellMaxAspectRatio;
            }
            else
            {
                tileWidth = tileHeight * cellMaxAspectRatio;
            }
            Width = tileWidth*cols + (cols - 1)*ColumnSpacing;
            Height = tileHeight*rows + (rows - 1)*RowSpacing;
            
            // This is the count minus the filled slots of the last row. For 5 screens in a 3x2
            // grid there is 1 empty slot, so it is 5 - (3 - 1) = 3, and screens 3 and 4 get PosX =
            // 1 * Width / 3 / 2.
            double startCollaterateScreenIndex = ScreenCollection.Count - (cols - (cols*rows - ScreenCollection.Count));
            for (int i = 0; i < ScreenCollection.Count; ++i)
            {
                ScreenCollection[i].ReSize(tileWidth, tileHeight);
                if (i >= startCollaterateScreenIndex)
                {
                    // 맨 마지막 줄에 캐릭터 개수가 행 최대 개수 보다 적을 경우 중앙 정렬
                    ScreenCollection[i].PosX = (cols*rows - ScreenCollection.Count) * Width / cols / 2;
                }
                else
                {
                    ScreenCollection[i].PosX = 0;
                }
            }
            if (UpdateLayoutRowAndCol != null && ScreenCollection.Count != 0)
            {
                UpdateLayoutRowAndCol(rows, cols, _pageIndex);
            }
        }
    }
}
