/*
 * Backs the window where the user picks what to share. The whiteboard tile is added first, then
 * thumbnails for capturable windows and monitors are built on a background task and posted to the
 * UI thread. Picking a tile goes through ItemSelected, which restyles the borders and turns the
 * audio and quality options on or off. ShareClicked then starts the whiteboard or a screen share,
 * and the module's success callback closes the picker and switches to the host view. WindowClosed
 * must be called to remove the handler added in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Imaging;
using VoipAppUtilities;
using VoipLiteApp.Models;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Models.ScreenCapturer;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Converters;
using VoipLiteApp.Services.Messages;
using static VoipLiteApp.Services.WindowManager;
using VoipLiteApp.Views.Main;
using Voip.Services.VOIP;
using Voip.Services.VOIP.SShare;
using VoipLiteUtilities.LogUtil;
using WmeetAdapter;

namespace VoipLiteApp.ViewModels
{
    public class SelectSShareWndViewModel : ObservableObject
    {
        public SelectSShareWndViewModel()
        {
            // This subscription is removed only by Release, which WindowClosed calls.
            _voipShare = VoipService.Instance.GetSShareModule();
            _voipShare.WmeetCallBackEvent += WmeetCallBack;

            // init shared screenview thumbnail list
            InitWhiteBoardThumbNail();
            InitSShareThumbNailList();
        }

        /// <summary>
        /// The localized title is both the whiteboard tile's label and the test for whether a tile
        /// is the whiteboard.
        /// </summary>
        private readonly string WhiteBoardWindow = ResourceManager.GetValueByUid("v2_ss_whiteboard_title");

        #region View Event
        /// <summary>
        /// Raised when the chosen window cannot be shared; ShareClicked does not await its result.
        /// </summary>
        public event Func<Task<DialogResult>> DialogAlert;
        public event Action HideWindow;
        /// <summary>
        /// Raised from the background loading task, not from the UI thread.
        /// </summary>
        public event Action OnInitThumbNailFinish;

        #endregion

        #region Method For ViewModel
        public void WindowClosed()
        {
            Release();
        }

        /// <summary>
        /// Does nothing until a tile is selected. Interpreters are turned away; otherwise the share
        /// starts according to the kind of source.
        /// </summary>
        public void ShareClicked()
        {
            if (_currentSShare is null)
            {
                return;
            }

            // long.Parse throws if the writer number is not numeric.
            var myWriterNo = long.Parse(AppUtilities.GetWriterNo());
            // 통역사는 화면 공유 불가
            if (_participantDataMgr.IsInterpreter(myWriterNo))
            {
                MessageManager.Send(new VoipViewMessage { Type = VoipViewMessage.MessageType.InterpreterUseSShare });
                // After the notice, the picker is closed without starting a share.
                MessageManager.Send(new SShareSelectViewHandler("") { Type = WindowMessageHandler.WindowMessage.Close });
                return;
            }

            // Whether shared or check
            if (_currentSShare.Title == WhiteBoardWindow)
            {
                HideWindow?.Invoke();
                _voipShare.StartWhiteBoard();
            }
            else if (_currentSShare.CaptureSource.cap_type == CaptureTypeAdt.CaptureType_Window)
            {
                Logger.Write(LogLevel.DEBUG,
                    $"[ShareClicked] capId: {_currentSShare.CaptureSource.capId}", NeLo2API.ENeloErrorCode.ErrCode_None);
                // For a window source, capId holds the window handle. If the window no longer
                // exists, is hidden or is minimized, an alert is raised and the picker stays open.
                var hWnd = new IntPtr(_currentSShare.CaptureSource.capId);
                if (!NativeHelper.IsWindowW(hWnd) || !NativeHelper.IsWindowVisibleW(hWnd) ||
                    NativeHelper.IsIconicW(hWnd))
                {
                    Logger.Write(LogLevel.DEBUG,
                        "[ShareClicked] shared window is not visible or minimized", NeLo2API.ENeloErrorCode.ErrCode_None);
                    DialogAlert?.Invoke();
                    return;
                }
                else
                {
                    HideWindow?.Invoke();
                    Logger.Write(LogLevel.DEBUG,
                        "[ShareClicked] StartShareScreen", NeLo2API.ENeloErrorCode.ErrCode_None);
                    // High quality is used when optimized sharing is checked; otherwise Medium is
                    // used.
                    _voipShare.StartShareScreen(
                        _currentSShare.CaptureSource,
                        IsAudioShare,
                        IsOptimizedShare ? SSQualityAdt.SSQualityHigh : SSQualityAdt.SSQualityMedium);
                }
            }
            else
            {
                // Monitor sources skip the window checks and start sharing directly.
                HideWindow?.Invoke();
                Logger.Write(LogLevel.DEBUG,
                    "[ShareClicked] StartShareScreen", NeLo2API.ENeloErrorCode.ErrCode_None);
                _voipShare.StartShareScreen(
                    _currentSShare.CaptureSource,
                    IsAudioShare,
                    IsOptimizedShare ? SSQualityAdt.SSQualityHigh : SSQualityAdt.SSQualityMedium);
            }
        }
        #endregion

        #region Private Method

        // relase resource
        private void Release()
        {
            _voipShare.WmeetCallBackEvent -= WmeetCallBack;
        }

        /// <summary>
        /// Only a success code does anything: it closes the picker, creates the share toolbar and
        /// switches to the host media view. All other codes are ignored.
        /// </summary>
        private void WmeetCallBack(WmeetCallBackCodeAdt returnedCode, string message)
        {
            if (returnedCode == WmeetCallBackCodeAdt.WmeetCallBack_Success)
            {
                MessageManager.Send(new SShareSelectViewHandler("") {Type = WindowMessageHandler.WindowMessage.Close} );
                MessageManager.Send(new MainViewMessage(MainViewActionType.CreateSShareToolBarView));
                MessageManager.Send(new VoipViewMessage { Type = VoipViewMessage.MessageType.SwitchToShareHostMediaView });
            }
        }
        #endregion

        #region Method for View
        /// <summary>
        /// The image path is resolved against the current working directory. If building the
        /// BitmapImage throws, the tile is still added with no image. It always becomes item 0 and
        /// uses Uniform so the whole picture shows.
        /// </summary>
        private void InitWhiteBoardThumbNail()
        {
            var whiteBoardImgUri = new Uri(Path.GetFullPath("Assets/image_192_dpi/VoIP_SS/img_whiteboard.png"));
            BitmapImage image;
            try
            {
                image = new BitmapImage(whiteBoardImgUri);
            }
            catch
            {
                image = null;
            }

            var selectSShareItem = new SShareThumbNailViewModel()
            {
                SShareImage = image,
                Title = WhiteBoardWindow,
                StretchType = Microsoft.UI.Xaml.Media.Stretch.Uniform
            };
            SShareCollection.Add(selectSShareItem);
        }

        /// <summary>
        /// Enumerating sources and taking screenshots runs on a thread-pool task; each finished
        /// tile is posted to the UI thread through AddSShareItem.
        /// </summary>
        private void InitSShareThumbNailList()
        {
            Task.Run(() =>
            {
                var sShareList = _voipShare.GetAllShareList();
                var monitorList = MonitorCaptureHelper.GetMonitors();
                Logger.Write(LogLevel.INFO, $"sShareList: {sShareList.Count} monitorList: {monitorList.Count()}", NeLo2API.ENeloErrorCode.ErrCode_None);
                int itemCount = 0;
                // The first nine counted items are posted at High priority. When the loop reaches
                // a tenth item, OnInitThumbNailFinish is raised early and the rest go out at Low
                // priority. For example, with 12 sources, items 1 to 9 are High, the event fires
                // before item 10, and items 10 to 12 are Low.
                int exceedCount = 9;
                bool isExceed = false;
                foreach (var item in sShareList)
                {
                    if (itemCount == exceedCount)
                    {
                        // notify the caller that the thumbnail is loaded.
                        OnInitThumbNailFinish?.Invoke();
                        isExceed = true;
                    }

                    Bitmap bmp;
                    string title;
                    if (item.cap_type == CaptureTypeAdt.CaptureType_Window)
                    {
                        Logger.Write(LogLevel.INFO,
                            $"item: {itemCount++} type: {item.cap_type} capId: {item.capId}", NeLo2API.ENeloErrorCode.ErrCode_None);
                        bmp = WindowCaptureHelper.GetWindowScreenShot((nint)item.capId);
                        title = item.capTitle;
                    }
                    else
                    {
                        // screenId is 1-based. A source with no matching monitor (screenId 3 with
                        // two monitors gives 2 >= 2) is skipped without being counted.
                        if (item.screenId - 1 >= monitorList.Count())
                        {
                            continue;
                        }
                        Logger.Write(LogLevel.INFO,
                            $"item: {itemCount++} type: {item.cap_type} screenId: {item.screenId}", NeLo2API.ENeloErrorCode.ErrCode_None);
                        bmp = MonitorCaptureHelper.GetMonitorScreenShot(monitorList.ElementAt(item.screenId - 1));
                        title = ResourceManager.GetValueByUid("ss_monitor");
                        title += item.screenId.ToString();
                        // The generated title is written back into the capture source, so later
                        // uses of that source see the monitor name.
                        item.capTitle = title;
                    }

                    if (itemCount <= exceedCount)
                    {
                        AddSShareItem(bmp, title, item, DispatcherQueuePriority.High);
                    }
                    else
                    {
                        AddSShareItem(bmp, title, item, DispatcherQueuePriority.Low);
                    }
                }

                // With nine or fewer counted items, the early notice never fired, so it is raised
                // here after the loop.
                if (!isExceed)
                {
                    OnInitThumbNailFinish?.Invoke();
                }
            });
        }

        /// <summary>
        /// A null screenshot means no tile is added. The conversion and disposal happen inside the
        /// UI-thread callback, so the bitmap stays alive until then.
        /// </summary>
        private void AddSShareItem(Bitmap bmp, string title, CaptureSourceAdt captureSource, DispatcherQueuePriority priority)
        {
            if (bmp == null)
            {
                return;
            }

            _dispatcherQueue.RunOnUIThread(() =>
            {
                var bitmapImage = BitmapConverter.ToBitmapImage(bmp, 200);
                bmp.Dispose();
                var selectSShareItem = new SShareThumbNailViewModel()
                {
                    SShareImage = bitmapImage,
                    Title = title,
                    CaptureSource = captureSource
                };
                SShareCollection.Add(selectSShareItem);

                // When the count reaches two (the whiteboard plus the first captured source), that
                // source is selected automatically. Later tiles do not change the selection.
                if (SShareCollection.Count == 2)
                {
                    ItemSelected(SShareCollection[1]);
                }
            }, priority);
        }

        //버튼 선택,비선택 효과를 위한 코드
        public void ItemSelected(SShareThumbNailViewModel selectedSShare)
        {
            // Null and re-selecting the current tile are ignored. The previous tile goes back to a
            // grey 1px border, the new one gets a blue 1.5px border, and then the options are
            // updated for the new source.
            if (selectedSShare is null || selectedSShare == _currentSShare)
            {
                return;
            }
            if (_currentSShare is not null)
            {
                _currentSShare.BorderColor = Windows.UI.Color.FromArgb(255, 226, 226, 226);
                _currentSShare.BorderThickness = new Thickness(1);
            }
            _currentSShare = selectedSShare;
            _currentSShare.BorderColor = Windows.UI.Color.FromArgb(255, 21, 126, 251);
            _currentSShare.BorderThickness = new Thickness(1.5);

            UpdateShareOption();
        }

        public bool IsAudioShare
        {
            get => _isAudioShare;
            set => SetProperty(ref _isAudioShare, value);
        }

        public bool IsAudioShareEnabled
        {
            get => _isAudioShareEnabled;
            set => SetProperty(ref _isAudioShareEnabled, value);
        }

        /// <summary>
        /// Turning high quality on also checks audio sharing before the new value is stored.
        /// Turning it off leaves audio sharing as it is.
        /// </summary>
        public bool IsOptimizedShare
        {
            get => _isOptimizedShare;
            set
            {
                // When click 'High quality' screen sharing, automatically click the 'Share sound' to check box
                if (value && value != _isOptimizedShare)
                    IsAudioShare = true;
                SetProperty(ref _isOptimizedShare, value);
            }
        }

        public bool IsOptimizedShareEnabled
        {
            get => _isOptimizedShareEnabled;
            set => SetProperty(ref _isOptimizedShareEnabled, value);
        }

        /// <summary>
        /// The whiteboard clears and disables both options. Any other source re-enables them but
        /// keeps whatever values they already had.
        /// </summary>
        private void UpdateShareOption()
        {
            if (_currentSShare is null) return;
            if (_currentSShare.Title == WhiteBoardWindow)
            {
                IsOptimizedShare = false;
                IsOptimizedShareEnabled = false;
                IsAudioShare = false;
                IsAudioShareEnabled = false;
            }
            else
            {
                IsOptimizedShareEnabled = true;
                IsAudioShareEnabled = true;
            }
        }

        #endregion

        #region data source
        /// <summary>
        /// Index 0 is the whiteboard tile; captured sources follow in the order their UI-thread
        /// callbacks run.
        /// </summary>
        public ObservableCollection<SShareThumbNailViewModel> SShareCollection { get; set; } = new();

        #endregion

        #region fields
        /// <summary>
        /// This is the dispatcher that AddSShareItem uses to reach the UI thread from the loading
        /// task.
        /// </summary>
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        //선택된 sshare를 담는 viewmodel
        private SShareThumbNailViewModel _currentSShare;

        private bool _isAudioShare;
        private bool _isAudioShareEnabled;
        private bool _isOptimizedShare;
        private bool _isOptimizedShareEnabled;

        private readonly IVoipShare _voipShare;
        #endregion
    }
}
