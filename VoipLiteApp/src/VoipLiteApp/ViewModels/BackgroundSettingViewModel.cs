/*
 * Backs a settings window where the user picks a video background effect and a screen filter, and
 * keeps those picks in the shared VoipInfo settings. The constructor builds two observable
 * collections of tiles: built-in defaults, system images described by a JSON meta file that is
 * cached on disk and refreshed from the network, and up to ten user-picked images listed in a
 * per-user JSON file. Clicks go through BackgroundItemSelected or FilterItemSelected, which move
 * the highlight and broadcast the choice through MessageManager. Collection changes are marshalled
 * to the UI thread through the dispatcher queue. SaveSetting writes the selection back when the
 * window closes or a SaveBackgoundSetting message arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using PlanetKitAPI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using VoipAppUtilities;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using VoipLiteUtilities;
using VoipLiteApp.Views.Main;
using BackgroundSettingConfig = VoipLiteUtilities.Models.BackgroundSettingConfig;
using Windows.UI.Popups;
using WinRT.Interop;

namespace VoipLiteApp.ViewModels
{
    [RegisterWithIoc(InstanceMode.Transient)]
    public class BackgroundSettingViewModel : ObservableObject
    {
        public nint WindowHandle { get; set; }

        /// <summary>
        /// Height in pixels added to or removed from the background tab each time the tile grid
        /// gains or loses a row of five.
        /// </summary>
        const int BG_ROW_HEIGHT = 60;

        double _windowHeight;
        /// <summary>
        /// Cap on user images loaded from the per-user config file; entries beyond it are dropped
        /// while loading.
        /// </summary>
        const int _maxUserBackgroundImage = 10;
        readonly string _workPath;
        /// <summary>
        /// Set by InitUserImageBackground even when the file does not exist, because SaveSetting
        /// writes or deletes this path later.
        /// </summary>
        string _userConfigFilePath;
        /// <summary>
        /// Guards AddUserBackgroundImage so that a second click on the plus tile cannot open
        /// another picker while one is showing.
        /// </summary>
        bool _isFilePickerOpening;
        BackgroundImage _currentBackGroundSelectedItem = null;
        BackgroundImage _currentFilterSelectedItem = null;
        int _typeIndex = 0;
        /// <summary>
        /// Set when a "join" SaveBackgoundSetting message has already saved, so WindowClosed does
        /// not save a second time.
        /// </summary>
        bool _isSavedSettingByJoin = false;
        /// <summary>
        /// Checked by the repeating meta request so that polling stops once the window is closed.
        /// </summary>
        bool _isClosed = false;
        /// <summary>
        /// Background tab height; it starts at one row and grows by BG_ROW_HEIGHT in
        /// AddBackgroundImage and shrinks in RemoveBackground. The filter tab height below never
        /// changes.
        /// </summary>
        double _bgTapHeight = 220;
        private readonly double _ftTapHeight = 380;
        
        /// <summary>
        /// Paths of the user images, saved as a JSON string array to _userConfigFilePath. The list
        /// order matches the order in which the tiles were added.
        /// </summary>
        List<string> _userConfigJson = new List<string>();
        public bool Mirror { get; set; } = false;
        public bool Nvidia { get; set; } = false;
        public double WindowHeight
        {
            get
            {
                return _windowHeight;
            }
            set
            {
                SetProperty(ref _windowHeight, value);
            }
        }

        /// <summary>
        /// Selected tab: 0 is the virtual background tab and 1 is the screen filter tab. The view
        /// binds to it.
        /// </summary>
        public int TypeIndex
        {
            get
            {
                return _typeIndex;
            }
            set
            {
                SetProperty(ref _typeIndex, value);
            }
        }

        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        public ObservableCollection<BackgroundImage> BackgroundCollection { get; set; } = new ObservableCollection<BackgroundImage>();
        public ObservableCollection<BackgroundImage> FiltersCollection { get; set; } = new ObservableCollection<BackgroundImage>();
        /// <summary>
        /// The tab is chosen from the saved type before Init fills the collections. The message and
        /// event subscriptions made here are undone in WindowClosed.
        /// </summary>
        public BackgroundSettingViewModel()
        {
            _isFilePickerOpening = false;
            _workPath = Path.Combine(_voipInfo.VoipFolderPath, "elsa");
            Directory.CreateDirectory(_workPath);
            if (_voipInfo.BackgroundSetting.SeletedType == BackgroundSettingConfig.Type.BackgroundEffect)
            {
                VirtualBackgroundTapped();
            }
            else if (_voipInfo.BackgroundSetting.SeletedType == BackgroundSettingConfig.Type.ScreenFilter)
            {
                ScreenFilterTapped();
            }

            Init();

            MessageManager.Register<SaveBackgoundSetting>(this, HandleSaveBackgoundSetting);
            NVEffectManager.Ins().OnNvidiaEnableChangedEvent += OnNvidiaEnableChanged;
        }

        //destructor
        ~BackgroundSettingViewModel()
        {
            NVEffectManager.Ins().OnNvidiaEnableChangedEvent -= OnNvidiaEnableChanged;
        }
        /// <summary>
        /// Hash of the last meta JSON that was parsed; CheckSystemMetaInfo compares against it so
        /// that an unchanged download does not rebuild the tiles.
        /// </summary>
        private string _metaSha512 = "";

        /// <summary>
        /// Stage and alpha environments use their own meta file names. The cached file in _workPath
        /// and the remote request therefore never mix environments.
        /// </summary>
        public string GetSystemMetaFileName()
        {
            Logger.Write(LogLevel.DEBUG, "GetSystemMetaFileName channel id " + _voipInfo.ChannelId);
            if (LiteAppEnv.EnvType == EnviromentType.EnvTypeStage)
            {
                return "metaInfo_stage_1.json";
            }
            else if (LiteAppEnv.EnvType == EnviromentType.EnvTypeAlpha)
            {
                return "metaInfo_dev_1.json";
            }

            return "metaInfo.json";
        }

        /// <summary>
        /// Saves unless a join-triggered save already happened, then clears that flag and
        /// unsubscribes. Setting _isClosed stops the periodic meta refresh from scheduling again.
        /// </summary>
        public void WindowClosed()
        {
            if (!_isSavedSettingByJoin)
            {
                SaveSetting();
            }
            _isSavedSettingByJoin = false;
            MessageManager.Unregister<SaveBackgoundSetting>(this); 
            NVEffectManager.Ins().OnNvidiaEnableChangedEvent -= OnNvidiaEnableChanged;
            _isClosed = true;
        }

        /// <summary>
        /// The save happens for any message; only a "join" message also suppresses the save on
        /// close.
        /// </summary>
        private void HandleSaveBackgoundSetting(object recipient, SaveBackgoundSetting message)
        {
            SaveSetting();
            if (message.Message == "join") _isSavedSettingByJoin = true;
        }

        public event UserBackgroundImgExceeded UserBackgroundImageExceedHandler;
        public event Func<bool, Task<DialogResult>> DeleteBackdropAlertHandler;
        public event NvidiaNotSupportedAlert NvidiaNotSupportedAlertHandler;
        public event NvidiaEnableAlert NvidiaEnableAlertHandler;
        public event NvidiaNotSupportFilterAlert NvidiaNotSupportFilterAlertHandler;
        public event NvidiaEnableChanged NvidiaEnableChangedHandler;

        public void BackgroundItemClicked(object sender, ItemClickEventArgs e)
        {
            var item = (BackgroundImage)e.ClickedItem;
            BackgroundItemSelected(item);
        }

        /// <summary>
        /// While Nvidia mode is on, filters cannot be chosen; the view is alerted and the selection
        /// stays unchanged.
        /// </summary>
        public void FilterItemClicked(object sender, ItemClickEventArgs e)
        {
            var item = (BackgroundImage)e.ClickedItem;
            if (Nvidia)
            {
                NvidiaNotSupportFilterAlertHandler();
                return;
            }
            FilterItemSelected(item);
        }
        /// <summary>
        /// The flag is always stored, but a MirrorUpdate is sent only when a background is
        /// selected. SaveSetting persists the flag.
        /// </summary>
        public void MirrorChecked()
        {
            Mirror = true;
            if (_currentBackGroundSelectedItem == null)
            {
                return;
            }
            MessageManager.SendOnCurrentThread(new MirrorUpdate()
            {
                IsMirror = Mirror
            });
        }

        public void MirrorUnChecked()
        {
            Mirror = false;
            if (_currentBackGroundSelectedItem == null)
            {
                return;
            }
            MessageManager.SendOnCurrentThread(new MirrorUpdate()
            {
                IsMirror = Mirror
            });
        }

        /// <summary>
        /// The event can arrive off the UI thread, so the work is queued on the dispatcher. A
        /// disable turns Nvidia mode off through NvidiaUnChecked before the view is told.
        /// </summary>
        public void OnNvidiaEnableChanged(bool enable)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (!enable)
                {
                    NvidiaUnChecked();
                }
                NvidiaEnableChangedHandler?.Invoke(enable);
            });
        }

        /// <summary>
        /// Enabling Nvidia mode resets both selections to the first tiles: the default background
        /// (Blur style) and the default filter (FL_Default). Nothing changes if the mode is already
        /// on or the manager reports video as unsupported.
        /// </summary>
        public void NvidiaChecked()
        {
            if (Nvidia)
            {
                return;
            }
            if (!NVEffectManager.Ins().IsVideoSupported())
            {
                NvidiaNotSupportedAlertHandler();
                Nvidia = false;
                return;
            }
            
            Nvidia = true;
            NvidiaEnableAlertHandler(Nvidia);
            
            BackgroundItemSelected(BackgroundCollection[0]);
            FilterItemSelected(FiltersCollection[0]);
        }

        /// <summary>
        /// Resets both selections to the first tiles only when video is supported. The Nvidia
        /// property is cleared either way.
        /// </summary>
        public void NvidiaUnChecked()
        {
            if (!Nvidia)
            {
                return;
            }
            Nvidia = false;
            
            if (NVEffectManager.Ins().IsVideoSupported())
            {
                BackgroundItemSelected(BackgroundCollection[0]);
                FilterItemSelected(FiltersCollection[0]);
                NvidiaEnableAlertHandler?.Invoke(Nvidia);
            }
        }

        /// <summary>
        /// Switching tabs also records the type in the shared settings and resizes the window to
        /// that tab's height. Re-tapping the current tab does nothing.
        /// </summary>
        public void VirtualBackgroundTapped()
        {
            if (TypeIndex == 0) return;
            TypeIndex = 0;
            _voipInfo.BackgroundSetting.SeletedType = BackgroundSettingConfig.Type.BackgroundEffect;
            WindowHeight = _bgTapHeight;
        }
        public void ScreenFilterTapped()
        {
            if (TypeIndex == 1) return;

            TypeIndex = 1;
            _voipInfo.BackgroundSetting.SeletedType = BackgroundSettingConfig.Type.ScreenFilter;
            WindowHeight = _ftTapHeight;
        }

        string GetLocalSystemMetaFile()
        {
            return Path.Combine(_workPath, GetSystemMetaFileName());
        }

        /// <summary>
        /// Returns false with an empty object when the cached file is missing or cannot be read or
        /// parsed, so callers fall back to the built-in tiles.
        /// </summary>
        bool LoadLocalMeta(out JsonObject metaValue)
        {
            var file = GetLocalSystemMetaFile();
            if (!File.Exists(file))
            {
                metaValue = new JsonObject();
                return false;
            }
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    String source = sr.ReadToEnd();
                    metaValue = JsonNode.Parse(source).AsObject();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"LoadLocalMeta exception: {ex}");
                metaValue = new JsonObject();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Records the new hash and returns true only when the JSON text differs from the last one
        /// seen. InitSystemBackgroundImages calls it to seed the hash from the cached file, and the
        /// download then skips identical content.
        /// </summary>
        bool CheckSystemMetaInfo(JsonObject metaValue)
        {
            string nowHash = Utilities.Sha512(metaValue.ToString());
            if (_metaSha512 != nowHash)
            {
                _metaSha512 = nowHash;
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only when "images" exists, is a JSON array and has at least one entry.
        /// </summary>
        bool ImagesAreAvailable(JsonObject metaValue)
        {
            Logger.Write(LogLevel.DEBUG, "ImagesAreAvailable " + _voipInfo.ChannelId);
            if (!metaValue.ContainsKey("images") || metaValue["images"] is not JsonArray || (metaValue["images"] as JsonArray).Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same check as ImagesAreAvailable, applied to the "filters" array.
        /// </summary>
        bool FilterAreAvailable(JsonObject metaValue)
        {
            Logger.Write(LogLevel.DEBUG, "FilterAreAvailable " + _voipInfo.ChannelId);
            if (!metaValue.ContainsKey("filters") || metaValue["filters"] is not JsonArray || (metaValue["filters"] as JsonArray).Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each "images" entry becomes a SystemBackgroundImage initialised with the "bkground"
        /// category and the force flag. Only entries whose IsSupport returns true are added as
        /// tiles.
        /// </summary>
        void ParseBackgroundMeta(JsonObject metaValue, bool force = false)
        {
            if (ImagesAreAvailable(metaValue))
            {
                var list = metaValue["images"] as JsonArray;
                for (int i = 0; i < list.Count; ++i) {
                    var info = list[i] as JsonObject;
                    SystemBackgroundImage image = new SystemBackgroundImage();
                    image.Init(info, "bkground", force);
                    if (image.IsSupport())
                    {
                        AddBackgroundImage(image);
                    }
                }
            }
        }
        
        /// <summary>
        /// Each "filters" entry becomes a SystemBackgroundImage initialised with the "filter"
        /// category. The supported entries are appended after the default filter tile.
        /// </summary>
        void ParseFilterMeta(JsonObject metaValue, bool force = false)
        {
            if (FilterAreAvailable(metaValue))
            {
                var list = metaValue["filters"] as JsonArray;
                for (int i = 0; i < list.Count; ++i) {
                    var info = list[i] as JsonObject;
                    SystemBackgroundImage image = new SystemBackgroundImage();
                    image.Init(info, "filter", force);
                    if (image.IsSupport())
                    {
                        AddFilterImage(image);
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Rebuilds both collections on the UI thread: clear, defaults first, then system tiles,
        /// then reapply saved settings. Clearing also removes user tiles and the plus tile, so
        /// callers that run after startup must re-add them.
        /// </summary>
        void ParseSystemMeta(JsonObject metaValue, bool force = false)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                BackgroundCollection.Clear();
                FiltersCollection.Clear();
                DefaultBackgroundInit();
                ParseBackgroundMeta(metaValue, force);
                ParseFilterMeta(metaValue, force);
                LoadSetting();
            });
        }
        /// <summary>
        /// Uses only the cached meta file. Returns false when it is absent or unreadable, and Init
        /// then adds the default tiles itself.
        /// </summary>
        bool InitSystemBackgroundImages()
        {
            if (LoadLocalMeta(out JsonObject value))
            {
                CheckSystemMetaInfo(value);
                ParseSystemMeta(value);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The default background is index 0 and the blur tile index 1;
        /// BackgroundItemSelectedByStyle relies on these positions. The default filter is index 0
        /// of the filter list, which NvidiaChecked and FL_Default rely on.
        /// </summary>
        void DefaultBackgroundInit()
        {
            DefaultBackgroundImage defaultImage = new DefaultBackgroundImage();
            AddBackgroundImage(defaultImage);
            DefaultBackgroundImage2 defaultImage2 = new DefaultBackgroundImage2();
            AddFilterImage(defaultImage2);
            BlurBackgroundImage blurImage = new BlurBackgroundImage();
            AddBackgroundImage(blurImage);
        }
        /// <summary>
        /// User tiles come after the system tiles, and the plus tile is always appended last.
        /// AddUserBackgroundImage inserts new images just before it.
        /// </summary>
        void ReloadUserImageBackground()
        {
            if (!InitUserImageBackground())
            {
                Logger.Write(LogLevel.INFO, "BackgroundSettingViewModel init user background failed");
            }
            PlusBackgroundImage plusImage = new PlusBackgroundImage();
            AddBackgroundImage(plusImage);
        }

        /// <summary>
        /// The order gives defaults and system tiles first, then user tiles and the plus tile. Next
        /// it starts the remote meta refresh, and it applies saved selections last, once the saved
        /// paths can be matched.
        /// </summary>
        void Init()
        {
            if (!InitSystemBackgroundImages())
            {
                DefaultBackgroundInit();
            }
            ReloadUserImageBackground();
            RequestSystemMetaFile();
            LoadSetting();
        }

        /// <summary>
        /// A failed write is logged and ignored; the next refresh tries again.
        /// </summary>
        void SaveMetaFile(string metaFile, string meta)
        {
            Logger.Write(LogLevel.DEBUG, "SaveMetaFile " + _voipInfo.ChannelId);
            try
            {
                File.WriteAllText(metaFile, meta);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, "SaveMetaFile fail: " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads the meta file for the current environment. On a change it caches the file and
        /// rebuilds the tiles, then reselects what the user had chosen. Each success schedules the
        /// next request through Utilities.Execute unless the window has closed.
        /// </summary>
        void RequestSystemMetaFile()
        {
            HttpHead imageRequest = new HttpHead();
            if (!imageRequest.TryCreateUri("https://cdn.example/static/wm/voip_bg/" + GetSystemMetaFileName()))
            {
                Logger.Write(LogLevel.ERROR, "RequestSystemMetaFile: invalid uri https://cdn.example/static/wm/");
                return;
            }

            imageRequest.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;

            Action<string> success = new Action<string>((string result) => {
                Logger.Write(LogLevel.INFO, "StickerDownloadAPIv3 success");

                JsonObject value = null;
                try
                {
                    value = JsonNode.Parse(result).AsObject();
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.ERROR, $"RequestSystemMetaFile exception: {ex}");
                }
                // Nothing is rebuilt when parsing failed or the content hash matches the last
                // parsed meta.
                if (value != null && CheckSystemMetaInfo(value)) {
                    SaveMetaFile(GetLocalSystemMetaFile(), result);
                    // The current mirror, Nvidia flag and selected tiles are captured here because
                    // ParseSystemMeta runs LoadSetting, which overwrites them from saved settings.
                    var mirror = Mirror;
                    var nvidia = Nvidia;
                    var bgItem = _currentBackGroundSelectedItem;
                    var filterItem = _currentFilterSelectedItem;
                    ParseSystemMeta(value, true);
                    _dispatcherQueue.RunOnUIThread(() =>
                    {
                        // The rebuild cleared the user tiles and the plus tile, so they are
                        // re-added here before the selections are restored.
                        ReloadUserImageBackground();
                        LoadSetting();
                        Mirror = mirror;
                        Nvidia = nvidia;
                        // The rebuild creates new tile objects, so the earlier selection is found
                        // again by matching the tile type and OriginImagePath rather than by
                        // reference.
                        var bg = bgItem == null ? null : BackgroundCollection.FirstOrDefault(i => i.GetType() == bgItem.GetType() && i.OriginImagePath == bgItem.OriginImagePath);
                        if (bg != null) BackgroundItemSelected(bg);
                        var ft = filterItem == null ? null : FiltersCollection.FirstOrDefault(i => i.GetType() == filterItem.GetType() && i.OriginImagePath == filterItem.OriginImagePath);
                        if (ft != null) FilterItemSelected(ft);
                    });
                }
                // The success path schedules the next refresh even when nothing changed. The fail
                // path schedules nothing, so after a failed request the meta is not requested
                // again while this window lives.
                Utilities.Execute(() =>
                {
                    if (!_isClosed) RequestSystemMetaFile();
                }, 86400000);
            });

            Action<HttpHead.RequestStatus, string> fail = new Action<HttpHead.RequestStatus, string>((status, result) => {
                Logger.Write(LogLevel.ERROR, "StickerDownloadAPIv3 fail!");
            });
            HttpRequest.SendApiRequestAsync(imageRequest, new MessageApiHandler(success, fail), 5, 10000);
        }

        /// <summary>
        /// FL_Default picks the first filter tile. Filter picks the tile whose path equals the
        /// saved FilterPath, and nothing is selected when no tile matches.
        /// </summary>
        void FilterItemSelectedByStyle(FilterStyle filterStyle)
        {
            switch(filterStyle)
            {
                case FilterStyle.FL_Default:
                {
                    this.FilterItemSelected(FiltersCollection[0]);
                }
                break;
                case FilterStyle.Filter:
                {
                    foreach (var item in FiltersCollection)
                    {
                        if (item.OriginImagePath == _voipInfo.BackgroundSetting.FilterPath)
                        {
                            this.FilterItemSelected(item);
                            break;
                        }
                    }
                }
                    break;
            }
        }
        /// <summary>
        /// Blur maps to index 0 (the default tile) and GreenScreen to index 1 (the blur tile),
        /// matching the order DefaultBackgroundInit adds them. Img_Blur looks up the saved image
        /// path.
        /// </summary>
        void BackgroundItemSelectedByStyle(BackgroundVirtualStyle backgroundStyle)
        {
            switch(backgroundStyle)
            {
                case BackgroundVirtualStyle.Blur:
                    this.BackgroundItemSelected(BackgroundCollection[0]);
                    break;
                case BackgroundVirtualStyle.GreenScreen:
                    this.BackgroundItemSelected(BackgroundCollection[1]);
                    break;
                case BackgroundVirtualStyle.Img_Blur:
                    {
                        foreach (var item in BackgroundCollection)
                        {
                            if (item.OriginImagePath == _voipInfo.BackgroundSetting.BackgroundImagePath)
                            {
                                this.BackgroundItemSelected(item);
                                break;
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The plus tile opens the file picker without awaiting it. Reselecting the current tile is
        /// a no-op, and a system image that still needs downloading is ignored. Otherwise the tile
        /// type sets the style: system or user image gives Img_Blur, the default tile gives Blur
        /// and the blur tile gives GreenScreen.
        /// </summary>
        public void BackgroundItemSelected(BackgroundImage selectedBackground)
        {
            if (selectedBackground is PlusBackgroundImage)
            {
                AddUserBackgroundImage();
            }
            else if (selectedBackground == _currentBackGroundSelectedItem)
            {
                return;
            }
            else if (selectedBackground is SystemBackgroundImage && ! ((SystemBackgroundImage)selectedBackground).NeedDownload) {
                BackgroundUpdated(selectedBackground, BackgroundVirtualStyle.Img_Blur);
            }
            else if (selectedBackground is UserBackgroundImage) 
            {
                BackgroundUpdated(selectedBackground, BackgroundVirtualStyle.Img_Blur);
            }
            else if (selectedBackground is DefaultBackgroundImage) 
            {
                BackgroundUpdated(selectedBackground, BackgroundVirtualStyle.Blur);
            }
            else if (selectedBackground is BlurBackgroundImage)
            {
                BackgroundUpdated(selectedBackground, BackgroundVirtualStyle.GreenScreen);
            }
        }
        /// <summary>
        /// A filter that still needs downloading is ignored, as is reselecting the current filter.
        /// </summary>
        public void FilterItemSelected(BackgroundImage selectedBackground)
        {
            if (selectedBackground == _currentFilterSelectedItem)
            {
                return;
            }
            if (selectedBackground is SystemBackgroundImage && ! ((SystemBackgroundImage)selectedBackground).NeedDownload) {
                FilterUpdated(selectedBackground, FilterStyle.Filter);
            }
            else if (selectedBackground is DefaultBackgroundImage2)
            {
               FilterUpdated(selectedBackground, FilterStyle.FL_Default);
            }
        }

        /// <summary>
        /// Moves the highlight by making the old tile's border transparent and the new one blue. It
        /// then broadcasts the path, the style and the current Nvidia flag.
        /// </summary>
        private void BackgroundUpdated(BackgroundImage updatedBackground, BackgroundVirtualStyle type)
        {
            if (_currentBackGroundSelectedItem != null)
            {
                _currentBackGroundSelectedItem.BorderColor = Windows.UI.Color.FromArgb(0x0, 0x0, 0x0, 0x0);
            }
            _currentBackGroundSelectedItem = updatedBackground;
            updatedBackground.BorderColor = Windows.UI.Color.FromArgb(0xFF, 21, 126, 251);
            MessageManager.SendOnCurrentThread(new BackgroundImageUpdate()
            {
                Message = updatedBackground.OriginImagePath,
                Type = type,
                IsNvidia = this.Nvidia
            });
        }

        /// <summary>
        /// Same highlight handling as BackgroundUpdated, but the FilterUpdate goes out through
        /// MessageManager.Send rather than SendOnCurrentThread.
        /// </summary>
        private void FilterUpdated(BackgroundImage updatedFilter, FilterStyle type)
        {
            if (_currentFilterSelectedItem != null)
            {
                _currentFilterSelectedItem.BorderColor = Windows.UI.Color.FromArgb(0x0, 0x0, 0x0, 0x0);
            }
            _currentFilterSelectedItem = updatedFilter;
            updatedFilter.BorderColor = Windows.UI.Color.FromArgb(0xFF, 21, 126, 251);
            MessageManager.Send(new FilterUpdate()
            {
                Message = updatedFilter.OriginImagePath,
                Type = type,
                IsNvidia = this.Nvidia
            });
        }

        /// <summary>
        /// The per-user image list is written out, or its file is deleted when the list is empty.
        /// The current tiles are then mapped back to saved styles and persisted through VoipInfo.
        /// </summary>
        void SaveSetting()
        {
            if (_userConfigJson.Count > 0)
            {
                string json = JsonSerializer.Serialize(_userConfigJson, new JsonSerializerOptions
                {
                    IncludeFields = true,
                });
                File.WriteAllText(_userConfigFilePath, json);
            }
            else
            {
                File.Delete(_userConfigFilePath);
            }
            if (_currentBackGroundSelectedItem is BlurBackgroundImage)
            {
                _voipInfo.BackgroundSetting.BackgroundType = BackgroundVirtualStyle.GreenScreen;
            }
            else if (_currentBackGroundSelectedItem is DefaultBackgroundImage)
            {
                _voipInfo.BackgroundSetting.BackgroundType = BackgroundVirtualStyle.Blur;
            }
            else
            {
                _voipInfo.BackgroundSetting.BackgroundImagePath = _currentBackGroundSelectedItem?.OriginImagePath;
                _voipInfo.BackgroundSetting.BackgroundType = BackgroundVirtualStyle.Img_Blur;
            }

            if (_currentFilterSelectedItem is DefaultBackgroundImage2)
            {
                _voipInfo.BackgroundSetting.FilterType = FilterStyle.FL_Default;
            }
            else
            {
                _voipInfo.BackgroundSetting.FilterPath = _currentFilterSelectedItem?.OriginImagePath;
                _voipInfo.BackgroundSetting.FilterType = FilterStyle.Filter;

            }

            if (Mirror)
            {
                _voipInfo.BackgroundSetting.IsMirror = true;
            }
            else
            {
                _voipInfo.BackgroundSetting.IsMirror = false;
            }

            if (Nvidia)
            {
                _voipInfo.BackgroundSetting.IsNvidia = true;
            }
            else
            {
                _voipInfo.BackgroundSetting.IsNvidia = false;
            }

            _voipInfo.SaveVOIPSetting();
        }
        void LoadMirrorSetting()
        {
            Mirror = _voipInfo.BackgroundSetting.IsMirror;
        }
        void LoadNvidiaSetting()
        {
            // Nvidia mode is restored only when it was saved on and the effect manager currently
            // reports it enabled.
            Nvidia = _voipInfo.BackgroundSetting.IsNvidia && NVEffectManager.Ins().GetEnabled();
        }
        void LoadFilterSetting()
        {
            FilterItemSelectedByStyle(_voipInfo.BackgroundSetting.FilterType);
        }
        void LoadBackgroundEffectSetting()
        {
            BackgroundItemSelectedByStyle(_voipInfo.BackgroundSetting.BackgroundType);
        }
        /// <summary>
        /// Mirror and Nvidia are loaded first so that the update messages sent while reselecting
        /// the background and filter carry the restored Nvidia flag.
        /// </summary>
        void LoadSetting()
        {
            LoadMirrorSetting();
            LoadNvidiaSetting();
            LoadBackgroundEffectSetting();
            LoadFilterSetting();
        }
        /// <summary>
        /// Index -1 appends. The height check then tests whether the new count starts a new row of
        /// five. Example: going from 5 to 6 tiles gives (6-1)/5 = 1 against (6-2)/5 = 0, so one
        /// BG_ROW_HEIGHT is added. Going from 0 to 1 gives 0 against -1/5, which truncates to 0, so
        /// the first row is already counted in the starting height.
        /// </summary>
        void AddBackgroundImage(BackgroundImage item, int index = -1)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (index == -1)
                {
                    BackgroundCollection.Add(item);
                }
                else
                {
                    BackgroundCollection.Insert(index, item);
                }
                if ((BackgroundCollection.Count - 1) / 5 != ((BackgroundCollection.Count - 1) - 1) / 5)
                {
                    _bgTapHeight += BG_ROW_HEIGHT;
                    if (TypeIndex == 0)
                    {
                        WindowHeight = _bgTapHeight;
                    }
                }
            });
        }
        /// <summary>
        /// Filter tiles do not change the window height, because the filter tab uses a fixed
        /// height.
        /// </summary>
        void AddFilterImage(BackgroundImage item, int index = -1)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (index == -1)
                {
                    FiltersCollection.Add(item);
                }
                else
                {
                    FiltersCollection.Insert(index, item);
                }
            });
        }
        /// <summary>
        /// Returns true whenever the config file exists, even if its JSON does not parse.
        /// </summary>
        bool InitUserImageBackground()
        {
            _userConfigFilePath = Path.Combine(_workPath, _voipInfo.UserIdNo + ".json");
            if (!File.Exists(_userConfigFilePath))
            {
                return false;
            }
            using (StreamReader sr = new StreamReader(_userConfigFilePath))
            {
                List<string> value;
                if (JsonUtil.TryParseJson<List<string>>(sr.ReadToEnd(), out value))
                {
                    _userConfigJson = value;
                    int userImageCount = 0;
                    // The loop walks a copy because rejected paths are removed from
                    // _userConfigJson while iterating. Those entries drop out of the file on the
                    // next SaveSetting.
                    var arrayCount = _userConfigJson.ToList();
                    foreach (string path in arrayCount)
                    {
                        var item = new UserBackgroundImage();
                        item.ImageRemovalClicked += RemoveBackground;
                        if (userImageCount >= _maxUserBackgroundImage || !item.Init(path, ""))
                        {
                            _userConfigJson.Remove(path);
                            continue;
                        }
                        AddBackgroundImage(item);
                        ++userImageCount;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Asks for confirmation first and does nothing when no handler is attached or the answer
        /// is not Confirm. Removing the selected tile switches the selection back to the default
        /// tile (Blur style) first.
        /// </summary>
        async Task RemoveBackground(BackgroundImage item)
        {
            if (DeleteBackdropAlertHandler == null)
            {
                return;
            }

            if (_currentBackGroundSelectedItem == item)
            {
                var result = await DeleteBackdropAlertHandler(true);
                if (result != DialogResult.Confirm)
                {
                    return;
                }
                BackgroundItemSelectedByStyle(BackgroundVirtualStyle.Blur);
            }
            else
            {
                var result = await DeleteBackdropAlertHandler(false);
                if (result != DialogResult.Confirm)
                {
                    return;
                }
            }
            // Run before removal, this mirrors the row check in AddBackgroundImage. With 6 tiles,
            // (5)/5 = 1 and (4)/5 = 0, so removing the sixth empties a row and the height shrinks
            // by one row.
            if ((BackgroundCollection.Count - 1) / 5 != ((BackgroundCollection.Count - 1) - 1) / 5)
            {
                _bgTapHeight -= BG_ROW_HEIGHT;
                if (TypeIndex == 0)
                {
                    WindowHeight = _bgTapHeight;
                }
            }
            BackgroundCollection.Remove(item);
            // The image file is deleted right away. The path leaves the saved list only when
            // SaveSetting next runs.
            AppUtilities.DeleteFile(item.OriginImagePath);
            _userConfigJson.Remove(item.OriginImagePath);
        }

        /// <summary>
        /// Refuses once the grid holds more than 18 tiles, counting defaults, system images and the
        /// plus tile. The picker needs the window handle from WindowHandle because a desktop app
        /// must give a picker its owner window.
        /// </summary>
        async Task AddUserBackgroundImage()
        {
            if (BackgroundCollection.Count > 18)
            {
                UserBackgroundImageExceedHandler();
                return;
            }
            if (_isFilePickerOpening) return;
            _isFilePickerOpening = true;
            var filePicker = new Windows.Storage.Pickers.FileOpenPicker();
            filePicker.ViewMode = Windows.Storage.Pickers.PickerViewMode.Thumbnail;
            filePicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
            filePicker.FileTypeFilter.Add(".png");
            filePicker.FileTypeFilter.Add(".jpg");
            filePicker.FileTypeFilter.Add(".jpeg");
            InitializeWithWindow.Initialize(filePicker, WindowHandle);
            var file = await filePicker.PickSingleFileAsync();
            if (file != null)
            {
                int appendIndex = 0;
                // The copy is named by Utilities.Sha512 of the file name plus "_0". If that name
                // exists, the loop strips the "_" and the old counter and appends the next one,
                // e.g. "_9" becomes "_10", until the path is free.
                string id = Utilities.Sha512(file.Name) + "_" + appendIndex;
                var path = Path.Combine(_workPath, id);
                while (File.Exists(path))
                {
                    path = path.Remove(path.Length - (1 + appendIndex.ToString().Length));
                    appendIndex++;
                    path += "_" + appendIndex;
                }
                var item = new UserBackgroundImage();
                item.ImageRemovalClicked += RemoveBackground;
                if (item.Init(path, file.Path))
                {
                    _userConfigJson.Add(path);
                    // Inserting at Count - 1 places the new image just before the plus tile, so
                    // the plus tile stays last.
                    this.AddBackgroundImage(item, BackgroundCollection.Count - 1);
                }
            }
            _isFilePickerOpening = false;
        }

        /// <summary>
        /// Delegate types for the view's alert and notification events declared above.
        /// </summary>
        public delegate void NvidiaNotSupportedAlert();
        public delegate void UserBackgroundImgExceeded();
        public delegate void NvidiaEnableAlert(bool enable);
        public delegate void NvidiaEnableChanged(bool enable);
        public delegate void NvidiaNotSupportFilterAlert();

    }
}
