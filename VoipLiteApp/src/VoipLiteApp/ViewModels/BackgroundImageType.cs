/*
 * Background tile models. SystemBackgroundImage reads one entry from a JSON list and maps it to
 * local cache files, named from ImageType and id, under an "elsa" folder in the VoIP folder. At
 * Init it reuses or downloads the thumbnail, and it downloads the full image only when
 * DownloadClicked is called, updating its properties on the UI thread from the HTTP callbacks.
 * UserBackgroundImage turns a user's picture into a 3:2 PNG by scaling large images down and
 * center-cropping, and raises an event when removal is requested. The remaining classes add no
 * members and differ from the base only by type.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text.Json.Nodes;
using VoipAppUtilities;
using VoipLiteApp.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using static VoipLiteUtilities.Models.Network.HttpHead;
using Color = Windows.UI.Color;

namespace VoipLiteApp.ViewModels
{
    public class SystemBackgroundImage : BackgroundImage
    {
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly string _workPath;
        private bool _isDownloading;
        private bool _needDownload;
        private double _opacity;

        public bool NeedDownload
        {
            get => _needDownload;
            set => SetProperty(ref _needDownload, value);
        }
        public string ThumbnailImageUrl { get; set; }
        public string OriginImageUrl { get; set; }
        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }
        public double Opacity
        {
            get => _opacity;
            set => SetProperty(ref _opacity, value);
        }
        public string Description
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// The tile starts dimmed (opacity 0.5) and still needs its full image; the border color
        /// has zero alpha, so no border shows until BorderColor changes.
        /// </summary>
        public SystemBackgroundImage()
        {
            IsDownloading = false;
            NeedDownload = true;
            Opacity = 0.5;
            BorderColor = Color.FromArgb(0, 0, 255, 0);
            _workPath = Path.Combine(_voipInfo.VoipFolderPath, "elsa");
        }

        /// <summary>
        /// Each key is optional, and a missing one leaves the current value unchanged. Country
        /// entries are appended to the list, so parsing twice keeps the earlier entries.
        /// </summary>
        public void Parse(JsonObject bkImage)
        {
            if (bkImage.ContainsKey("id"))
            {
                _id = (string)bkImage["id"];
            }
            if (bkImage.ContainsKey("name"))
            {
                _name = (string)bkImage["name"];
                Description = _name;
            }
            if (bkImage.ContainsKey("thumbnailPath"))
            {
                ThumbnailImageUrl = (string)bkImage["thumbnailPath"];
            }
            if (bkImage.ContainsKey("originPath"))
            {
                OriginImageUrl = (string)bkImage["originPath"];
            }
            if (bkImage.ContainsKey("country") && bkImage["country"] is JsonArray jsonArray && jsonArray.Count > 0)
            {
                for (var i = 0; i < jsonArray.Count; i++)
                {
                    var country = (string)jsonArray[i];
                    _countryList.Add(country);
                }
            }
        }

        /// <summary>
        /// The cache name is ImageType and id joined by an underscore, e.g. type bkground and id 7
        /// give bkground_7 in the work folder.
        /// </summary>
        private string GetLocalThumbnail()
        {
            return Path.Combine(_workPath, ImageType + "_" + _id);
        }

        /// <summary>
        /// Fetches the thumbnail into thumbnailPath. On success the path is shown only if the saved
        /// file exists and is non-empty; otherwise the placeholder set by Init stays. A failure is
        /// only logged, and an unusable URL returns before any request is sent.
        /// </summary>
        public void DownloadThumbnail(string thumbnailPath)
        {
            Action<string> successCallback = saveFilePath =>
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (File.Exists(saveFilePath) && new FileInfo(saveFilePath).Length > 0)
                    {
                        ThumbnailImagePath = saveFilePath;
                    }
                });
            };
            Action<RequestStatus, string> failCallback = (status, result) =>
            {
                Logger.Write(LogUtil.LogLevel.ERROR, "DownloadThumbnail: download thumbnail failed !!!");
            };
            var request = new HttpHead();
            if (!request.TryCreateUri(ThumbnailImageUrl))
            {
                Logger.Write(LogUtil.LogLevel.WARN, "DownloadThumbnail: invalid uri " + ThumbnailImageUrl);
                return;
            }
            request.VerbType = VerbTypes.VERB_TYPE_GET;
            request.SaveFilePath = thumbnailPath;
            HttpRequest.SendApiRequestAsync(request, new DownloadHandler(successCallback, failCallback), 5, 10000);
        }

        /// <summary>
        /// Fetches the full image into originalPath. On success the tile is marked downloaded
        /// (NeedDownload false, full opacity, IsDownloading cleared) even if the saved file is
        /// empty, though OriginImagePath is set only for a non-empty file.
        /// </summary>
        public void DownloadOriginal(string originalPath)
        {
            Action<string> successCallback = saveFilePath =>
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    if (File.Exists(saveFilePath) && new FileInfo(saveFilePath).Length > 0)
                    {
                        OriginImagePath = saveFilePath;
                    }
                    NeedDownload = false;
                    Opacity = 1;
                    IsDownloading = false;
                });
            };
            // On failure IsDownloading is cleared, so a later click on this tile tries again.
            Action<RequestStatus, string> failCallback = (status, result) =>
            {
                Logger.Write(LogUtil.LogLevel.ERROR, "DownloadOriginal: download original failed !!!");
                _dispatcherQueue.RunOnUIThread(() => IsDownloading = false);
            };
            var request = new HttpHead();
            if (!request.TryCreateUri(OriginImageUrl))
            {
                Logger.Write(LogUtil.LogLevel.WARN, "DownloadOriginal: invalid uri " + OriginImageUrl);
                // Cleared here too, so DownloadClicked can start another attempt after a bad URL.
                IsDownloading = false;
                return;
            }
            request.VerbType = VerbTypes.VERB_TYPE_GET;
            request.SaveFilePath = originalPath;
            HttpRequest.SendApiRequestAsync(request, new DownloadHandler(successCallback, failCallback), 5, 10000);
        }

        /// <summary>
        /// Filter entries get a .dat suffix: type filter with id 7 gives or_filter_7.dat, while
        /// type bkground with id 7 gives or_bkground_7.
        /// </summary>
        private string GetLocalOrigin()
        {
            return ImageType == FilterType ? Path.Combine(_workPath, "or_" + ImageType + "_" + _id + ".dat")
                : Path.Combine(_workPath, "or_" + ImageType + "_" + _id);
        }

        /// <summary>
        /// ImageType is set before Parse and before the cache paths are built, since both file
        /// names embed it along with the id. With force, the cached thumbnail and original are
        /// deleted; the thumbnail is fetched again, but the original is left to DownloadClicked.
        /// </summary>
        public void Init(JsonObject bkImage, string imageType, bool force = false)
        {
            ImageType = imageType;
            // Placeholder shown until a cached or downloaded thumbnail replaces it.
            ThumbnailImagePath = "/Assets/image_%d_dpi/VoIP_SS/ic24_cancel.png";
            Parse(bkImage);

            // check local thumbnail
            var strThumb = GetLocalThumbnail();
            HandleDownloadThumbnail(strThumb, force);

            // check local origin image
            var strOrigin = GetLocalOrigin();
            if (!string.IsNullOrEmpty(strOrigin) && File.Exists(strOrigin))
            {
                if (force)
                {
                    AppUtilities.DeleteFile(strOrigin);
                }
                else
                {
                    OriginImagePath = strOrigin;
                }
            }

            Logger.Write(LogUtil.LogLevel.DEBUG, "Init: OriginImagePath " + OriginImagePath + " strOrigin " + strOrigin);
            // Only an existing original file marks the tile ready; otherwise NeedDownload and
            // Opacity keep their current values, which are the dim defaults on the first Init.
            if (File.Exists(OriginImagePath))
            {
                NeedDownload = false;
                Opacity = 1;
            }
        }

        /// <summary>
        /// Three cases: a cached file without force is shown directly, a cached file with force is
        /// deleted and downloaded again, and a missing file is downloaded.
        /// </summary>
        private void HandleDownloadThumbnail(string strThumb, bool force = false)
        {
            if (!string.IsNullOrEmpty(strThumb) && File.Exists(strThumb))
            {
                if (force)
                {
                    AppUtilities.DeleteFile(strThumb);
                    DownloadThumbnail(strThumb);
                }
                else
                {
                    ThumbnailImagePath = strThumb;
                }
            }
            else
            {
                DownloadThumbnail(strThumb);
            }
        }

        /// <summary>
        /// Get the ability of UI is supported to the image by location
        /// </summary>
        public bool IsSupport()
        {
            // An entry with no country list is shown everywhere.
            if (_countryList.Count <= 0)
            {
                return true; // no country feature
            }

            var result = false;
            var countryCode = Utilities.GetWorksLoc(true);
            // The image is supported when the location string starts with any listed country,
            // ignoring case; e.g. entry JP matches a location beginning with jp. The first match
            // ends the loop.
            foreach (var country in _countryList)
            {
                result = countryCode.StartsWith(country, StringComparison.OrdinalIgnoreCase);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// IsDownloading is set before the request starts, so repeat clicks are ignored until the
        /// success or failure callback, or a bad URL, clears it.
        /// </summary>
        public void DownloadClicked()
        {
            if (IsDownloading)
            {
                return;
            }
            IsDownloading = true;
            DownloadOriginal(GetLocalOrigin());
        }
    }

    public class UserBackgroundImage : BackgroundImage
    {
        public delegate Task ImageRemoval(BackgroundImage image);
        public event ImageRemoval ImageRemovalClicked;
        
        /// <summary>
        /// Target output size; its 3:2 ratio (1.5) drives both the scaling and the crop in the
        /// private ScaleImage.
        /// </summary>
        private readonly (int, int) _scaleSize = (1920, 1280); // user scale size by aspect ratio

        public UserBackgroundImage()
        {
        }

        /// <summary>
        /// Reuses an existing thumbnailPath, or builds it from userFilePath by copying to a _tmp
        /// file and scaling that copy; the temp file is deleted whether scaling succeeds or not. On
        /// success the thumbnail and origin paths both point at the processed file. Otherwise
        /// ThumbnailImagePath is cleared and false is returned, including when neither file exists.
        /// </summary>
        public bool Init(string thumbnailPath, string userFilePath = "")
        {
            ThumbnailImagePath = "/Assets/image_%d_dpi/VoIP_SS/ic24_cancel.png";
            if (!File.Exists(thumbnailPath) && File.Exists(userFilePath))
            {
                var original = thumbnailPath + "_tmp";
                // The overwrite flag replaces a _tmp file left from an earlier attempt.
                File.Copy(userFilePath, original, true);
                if (ScaleImage(original, thumbnailPath))
                {
                    ThumbnailImagePath = thumbnailPath;
                    OriginImagePath = thumbnailPath;
                    AppUtilities.DeleteFile(original);
                    return true;
                }
                AppUtilities.DeleteFile(original);
            }
            else if(File.Exists(thumbnailPath))
            {
                ThumbnailImagePath = thumbnailPath;
                OriginImagePath = thumbnailPath;
                return true;
            }
            ThumbnailImagePath = "";
            return false;
        }

        public void RemovalClicked()
        {
            // The Task a handler returns is not awaited here.
            ImageRemovalClicked?.Invoke(this);
        }

        /// <summary>
        /// Cuts a width-by-height window from the center of the image, e.g. a 2560x1280 image cut
        /// to 1920x1280 starts at x=320, y=0. The output keeps the source DPI and is written as PNG
        /// whatever the path's extension.
        /// </summary>
        private void CropImage(Image image, (int, int) size, string savedPath)
        {
            if(image == null) 
            {
                Logger.Write(LogUtil.LogLevel.WARN, "CropImage invalid image id: " + _id);
                return;
            }

            var width = size.Item1;
            var height = size.Item2;

            // Crop we need to keep aspect ratio to remove white area
            var x = (image.Width - width) / 2;
            var y = (image.Height - height) / 2;
            using (var dest = new Bitmap(width, height))
            {
                dest.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                using (var graphics = Graphics.FromImage(dest))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.Clear(System.Drawing.Color.Transparent);
                    var rectSrc = new Rectangle(x, y, width, height);
                    graphics.DrawImage(image, 0, 0, rectSrc, GraphicsUnit.Pixel);
                }
                dest.Save(savedPath, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Stretches the whole image to exactly width by height, so callers must pick sizes that
        /// keep the aspect ratio. Exceptions are logged and swallowed, so a failure shows only as a
        /// missing output file.
        /// </summary>
        public void ScaleImage(Image image, (int, int) size, string savedPath)
        {
            try
            {
                var width = size.Item1;
                var height = size.Item2;

                // Draw
                // 32-bit ARGB, since Graphics can't draw on an indexed (palette) format.
                using (Bitmap bitmap = new (width, height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(image, 0, 0, width, height);
                    }
                    bitmap.Save(savedPath, ImageFormat.Png);
                }
            }
            catch(Exception ex)
            {
                Logger.Write(LogUtil.LogLevel.WARN, $"ScaleImage image {_id} {_name} - exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Images both wider than 1920 and taller than 1280 are first scaled so one side meets the
        /// target, then cropped by a second call. Smaller images are only cropped to 3:2, without
        /// enlarging. Returns false if any exception is thrown, e.g. for an unreadable file.
        /// </summary>
        private bool ScaleImage(string originImagePath, string scaleImagePath)
        {
            var cropWidth = _scaleSize.Item1;
            var cropHeight = _scaleSize.Item2;
            try
            {
                using (var image = Image.FromFile(originImagePath))
                {
                    var originWidth = image.Width;
                    var originHeight = image.Height;
                    // ratio is the source aspect; radio is the target aspect, 1.5.
                    var ratio = (float)originWidth / originHeight;
                    var radio = (float)cropWidth / cropHeight;

                    // Calculate scale size
                    int width, height;
                    if (originWidth > cropWidth && originHeight > cropHeight)
                    {
                        // Example: 4000x2000 has ratio 2.0 > 1.5, so it scales to 2560x1280;
                        // 3000x3000 has ratio 1.0, so it scales to 1920x1920.
                        if (ratio > radio)
                        {
                            // Width is too long
                            width = (int)(cropHeight * ratio);
                            height = cropHeight;
                        }
                        else // ratio < radio
                        {
                            // Height is too long
                            width = cropWidth;
                            height = (int)(cropWidth / ratio);
                        }
                        var scaledPath = originImagePath + "scale";
                        ScaleImage(image, (width, height), scaledPath);
                        // The scaled file is now no larger than the target on either side, so this
                        // call takes the crop branch and does not recurse again. Its result is
                        // this one's: a missing scaled file fails it.
                        var cropped = ScaleImage(scaledPath, scaleImagePath);
                        AppUtilities.DeleteFile(scaledPath);
                        return cropped;
                    }
                    // Picks the largest 3:2 window that fits. For 2560x1280, 2560/1.5≈1707 > 1280,
                    // so height stays 1280 and width is 1920. For 800x600, 533 is not greater than
                    // 600, so width stays 800 and height is 533.
                    if (originWidth / radio > originHeight) // Height without scaling
                    {
                        height = originHeight;
                        width = (int)(height * radio);
                    }
                    else // Width without scaling
                    {
                        width = originWidth;
                        height = (int)(width / radio);
                    }
                    // The window never exceeds the source on either side, so the crop always lies
                    // inside the image and nothing is enlarged.
                    CropImage(image, (width, height), scaleImagePath);
                }                
                return true;
            }
            catch(Exception ex)
            {
                Logger.Write(LogUtil.LogLevel.WARN, $"ScaleImage {_id} {_name} - exception : {ex.Message}");
                return false;
            }
        }
    }

    /// <summary>
    /// These four classes add nothing to BackgroundImage; they are told apart only by their type.
    /// </summary>
    public class BlurBackgroundImage : BackgroundImage
    {
        public BlurBackgroundImage()
        {
        }
    }

    // plus button
    public class PlusBackgroundImage : BackgroundImage
    {
        public PlusBackgroundImage()
        {
        }
    }

    public class DefaultBackgroundImage : BackgroundImage
    {
        public DefaultBackgroundImage()
        {
        }
    }

    public class DefaultBackgroundImage2 : BackgroundImage
    {
        public DefaultBackgroundImage2()
        {
        }
    }

}
