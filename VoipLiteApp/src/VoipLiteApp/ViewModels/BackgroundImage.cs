/*
 * Abstract base for background tiles: it holds the id, name, country list and image paths shared
 * by every tile type, and raises change notifications for the thumbnail path and border color
 * through SetProperty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Services;
using VoipLiteUtilities;

namespace VoipLiteApp.ViewModels
{
    public abstract class BackgroundImage : ObservableObject
    {
        // types
        public const string BackgroundType = "bkground";
        public const string FilterType = "filter";

        protected string _id;
        protected string _name;   
        private Windows.UI.Color _borderColor;
        private string _thumbnailImagePath;
        protected readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        /// <summary>
        /// Filled by SystemBackgroundImage.Parse; when the list is empty, IsSupport accepts any
        /// location.
        /// </summary>
        protected List<string> _countryList = new();

        public string ThumbnailImagePath
        {
            get => _thumbnailImagePath;
            set => SetProperty(ref _thumbnailImagePath, value);
        }
        public Windows.UI.Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }
        
        /// <summary>
        /// These plain auto-properties raise no change notification, unlike ThumbnailImagePath and
        /// BorderColor.
        /// </summary>
        public string OriginImagePath { get; set; } = "";
        public string ImageType { get; set; } = "";
    }
}
