/*
 * Represents one tile in the share-source picker, holding a title, a thumbnail image and a capture
 * source. Only the border color and border thickness raise change notifications, so the picker can
 * restyle the selected tile in place; the other properties are plain values set when the tile is
 * built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WmeetAdapter;

namespace VoipLiteApp.ViewModels
{
    public class SShareThumbNailViewModel : ObservableObject
    {
        public SShareThumbNailViewModel()
        {
            // These defaults (crop-to-fill, light grey 1px border) match the unselected style that
            // ItemSelected restores.
            StretchType = Microsoft.UI.Xaml.Media.Stretch.UniformToFill;
            BorderColor = Windows.UI.Color.FromArgb(255, 226, 226, 226);
            BorderThickness = new Microsoft.UI.Xaml.Thickness(1);
        }
        #region View Command
        public string Title { get; set; }

        public Microsoft.UI.Xaml.Media.Imaging.BitmapImage SShareImage { get; set; }

        #endregion

        #region Data Source

        public Microsoft.UI.Xaml.Media.Stretch StretchType { get; set; }

        public Windows.UI.Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }

        public Microsoft.UI.Xaml.Thickness BorderThickness
        {
            get => _borderThickness;
            set => SetProperty(ref _borderThickness, value);
        }

        #endregion

        /// <summary>
        /// This is left unset for the whiteboard tile, which is recognized by its Title instead.
        /// </summary>
        public CaptureSourceAdt CaptureSource
        {
            get; set;
        }


        #region Private Fields
        private Windows.UI.Color _borderColor;
        private Microsoft.UI.Xaml.Thickness _borderThickness;

        #endregion
    }
}
