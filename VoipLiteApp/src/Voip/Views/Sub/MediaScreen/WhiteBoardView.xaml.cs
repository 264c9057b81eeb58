/*
 * Hosts a web whiteboard page inside a WebView2 control and bridges it to the VoIP app.
 * SetUpResource builds the user info and page URL and starts WebView2 creation. The
 * CoreWebView2Initialized handler then registers handlers, injects the keyboard script, sets
 * cookies, navigates and unblocks SendJavaScript through _isCoreInit. Page messages are checked
 * for origin, unwrapped and dispatched by their index in InvokeList, with optional replies through
 * a page-supplied bridgeCallback. Snapshots are copied into a reused BGRA frame and published
 * through MessageManager, and Release unhooks the view and clears the static instance that
 * GetInstance hands out.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using System.Drawing;
using System.Drawing.Imaging;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using PlanetKit;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Voip.Services.Messages;
using Voip.Services.VOIP;
using VoipAppUtilities;
using WinUIEx;
using System.ComponentModel.DataAnnotations;
using Windows.Storage.Pickers;
using Windows.UI.Input.Preview.Injection;
using Windows.Storage;
using Windows.Graphics.Imaging;
using System.IO;

namespace Voip.Views.Sub.MediaScreen;

public sealed partial class WhiteBoardView : Microsoft.UI.Xaml.Controls.UserControl
{
    /// <summary>
    /// Returned to the page by _OnRequestMyInfo; the property names are serialized as written, so
    /// they are the JSON keys the page reads.
    /// </summary>
    struct WebUserInfo
    {
        public Int64 contactNo { get; set; }
        public Int64 domainId { get; set; }
        public Int64 tenantId { get; set; }
        public string i18nName { get; set; }
        public string displayName { get; set; }
        public string photoHash { get; set; }
    };

    private string _url;
    /// <summary>
    /// Filled by SetUpResource; the name and photo fields stay null when no profile is found, and
    /// serialize as null.
    /// </summary>
    private WebUserInfo whiteBoardInfo;
    /// <summary>
    /// Ratio of the current DPI to 96, applied by both size handlers; it stays 1 until a DPI change
    /// arrives.
    /// </summary>
    double _displayScale = 1;
    /// <summary>
    /// Completed once in the CoreWebView2Initialized handler; SendJavaScript awaits it, so scripts
    /// requested earlier wait until the page has been navigated.
    /// </summary>
    TaskCompletionSource<bool> _isCoreInit = new TaskCompletionSource<bool>();
    /// <summary>
    /// Last requested edit state; written by both _SetEditStatus and _SetZoomBarVisibility and
    /// replayed to the page on UIReady.
    /// </summary>
    bool _isEdit = true;
    /// <summary>
    /// Blocks repeated SetUpResource calls after WebView2 initialization; Release resets it.
    /// </summary>
    bool _isResourceInit = false;
    /// <summary>
    /// Shared instance handed out by GetInstance and cleared by ReleaseWhiteboard, so the next
    /// GetInstance after Release builds a new view.
    /// </summary>
    private static WhiteBoardView _whiteBoard;
    /// <summary>
    /// Static, so one save dialog at a time is allowed across all instances.
    /// </summary>
    static bool _isSavingDialogOpen = false;

    /// <summary>
    /// The position of each entry is the case number in the _RegistInvokeMessage switch, so
    /// inserting or reordering entries changes which handler runs; the strings must match the msg
    /// values the page posts.
    /// </summary>
    readonly List<string> InvokeList = new();
    private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

    private readonly ParticipantDataMgr _participantDataMgr =
        Ioc.Default.GetService<ParticipantDataMgr>();

    private readonly ChatRoomManager _chatRoomMgr =
        Ioc.Default.GetService<ChatRoomManager>();

    /// <summary>
    /// Reused frame for snapshots: reallocated only when the image size changes, and the same
    /// object is attached to every Snapshot message.
    /// </summary>
    private Voip.Services.Messages.WhiteBoardFrame _targetSub = new Voip.Services.Messages.WhiteBoardFrame();
    /// <summary>
    /// Serializes HandleSnapshot, which runs both from a worker task and from RefreshSnapShot.
    /// </summary>
    private readonly object _snapshotLock = new object();

    public WhiteBoardView()
    {
        InitializeComponent();

        // Keep this order in step with the case labels in _RegistInvokeMessage.
        InvokeList.Add("request.download");
        InvokeList.Add("request.mycontact");
        InvokeList.Add("show.editpremission.toast");
        InvokeList.Add("ready");
        InvokeList.Add("UIReady");
        InvokeList.Add("log");
        InvokeList.Add("set.snapshot");
        InvokeList.Add("KeyboardShortcut.Ctrl+W");
        InvokeList.Add("KeyboardShortcut.Escape");
        InvokeList.Add("KeyboardShortcut.SpaceBarDown");
        InvokeList.Add("KeyboardShortcut.SpaceBarUp");

        // Everything after this waits for UrlSetUp to call EnsureCoreWebView2Async, which raises
        // this event.
        whiteboard.CoreWebView2Initialized += MyWebView_CoreWebView2Initialized;
    }

    /// <summary>
    /// Creates the view lazily on first call and returns the same instance until Release clears it.
    /// </summary>
    public static WhiteBoardView GetInstance()
    {
        if (_whiteBoard == null)
        {
            _whiteBoard = new WhiteBoardView();
        }
        return _whiteBoard;
    }

    /// <summary>
    /// Decodes the base64 image, builds a file name, opens a save picker owned by hwnd and writes
    /// the bitmap to the chosen path; a call made while a dialog is already open returns at once.
    /// </summary>
    public static async Task SaveWhiteBoardImage(SaveImage image, IntPtr hwnd)
    {
        if (_isSavingDialogOpen) {
            return;
        }

        _isSavingDialogOpen = true;

        try {
            // The bitmap is written in this format whatever Format says; only the file name and
            // extension follow Format.
            var imageFormat = ImageFormat.Png;

            // Invalid base64 throws FormatException, which the catch below logs; an empty string
            // yields an empty array and nothing is saved.
            byte[] buffer = Convert.FromBase64String(image.Data);
            if (buffer != null && buffer.Length != 0) {
                using var imageBitmap = new Bitmap(new MemoryStream(buffer));
                    
                const string baseName = "whiteBoard_{0}";
                // Name is whiteBoard_ followed by the date and a 12-hour clock time without AM/PM,
                // plus the extension added below.
                string fileName = string.Format(baseName, DateTime.Now.ToString("yyyyMMdd_hhmmss"));

                if (string.Equals(image.Format, "png", StringComparison.OrdinalIgnoreCase)) {
                    fileName = fileName + ".png";
                    imageFormat = ImageFormat.Png;
                }
                else {
                    fileName = fileName + "." + image.Format.ToLower();
                }

                // Save path
                var _voipInfo = Ioc.Default.GetService<VoipInfo>();
                var savePicker = new FileSavePicker();
                savePicker.SuggestedStartLocation = PickerLocationId.Downloads;

                // A placeholder file is created under SavePath with a unique name and then
                // deleted, so the picker gets a StorageFile to suggest there without an empty file
                // being left behind.
                if (AppUtilities.CreateDirectory(_voipInfo.SavePath)) {
                    var creatFolder = await StorageFolder.GetFolderFromPathAsync(_voipInfo.SavePath);
                    StorageFile save = await creatFolder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);
                    AppUtilities.DeleteFile(save.Path);
                    savePicker.SuggestedSaveFile = save;
                }

                // Save File Type
                savePicker.FileTypeChoices.Add(image.Format, new List<string>() { "." + image.Format.ToLower() });
                // The picker's file type key is Format as given, while the extension is
                // lowercased.
                savePicker.SuggestedFileName = fileName;
                savePicker.DefaultFileExtension = "." + image.Format.ToLower();

                // Run SavePiker with hwnd
                WinRT.Interop.InitializeWithWindow.Initialize(savePicker, hwnd);
                // Desktop WinUI pickers need an owner window handle before they can show, which is
                // why hwnd is passed in.
                StorageFile saveFile = await savePicker.PickSaveFileAsync();

                // The picker returns null when the user cancels, and nothing is written.
                if (saveFile != null && saveFile.IsAvailable) {
                    imageBitmap.Save(saveFile.Path, imageFormat);
                }
            }
        }
        catch (Exception ex) {
            Logger.Write(LogLevel.ERROR, "StartSaveFileDialog Exception: " + ex.Message);
        }

        // Reset after the try/catch so a failure does not keep later saves blocked.
        _isSavingDialogOpen = false;
    }

    /// <summary>
    /// Asks the page for its current snapshot and pushes it through the same path as a set.snapshot
    /// message; a malformed result makes HandleSnapshot throw to the caller.
    /// </summary>
    public async Task RefreshSnapShot()
    {
        string snapshot = await SendJavaScript("window._boardBridge.getSnapshot()");
        HandleSnapshot(snapshot);
    }

    /// <summary>
    /// Builds the user info the page requests later, then the URL; GetWriterNo must parse as Int64
    /// or this throws, while an empty DomainId or TenantId becomes 0.
    /// </summary>
    public void SetUpResource()
    {
        if (_isResourceInit)
        {
            return;
        }
        Logger.Write(LogLevel.DEBUG, "SetUpResource");
        string strLongType = AppUtilities.GetWriterNo();

        whiteBoardInfo.contactNo = Int64.Parse(strLongType);
        whiteBoardInfo.domainId = String.IsNullOrEmpty(_voipInfo.DomainId) ? 0 : Int64.Parse(_voipInfo.DomainId);
        whiteBoardInfo.tenantId = String.IsNullOrEmpty(_voipInfo.TenantId) ? 0 : Int64.Parse(_voipInfo.TenantId);

        ProfileUserInfo userInfo = _participantDataMgr.FindProfileUserInfo(whiteBoardInfo.contactNo);
        if (userInfo != null)
        {
            whiteBoardInfo.i18nName = userInfo.Name;
            whiteBoardInfo.displayName = userInfo.Name;
            whiteBoardInfo.photoHash = userInfo.PhotoHash;
        }

        // Runs only on the first call, because _isResourceInit turns true once WebView2 has
        // initialized.
        UrlSetUp();
    }

    private void UrlSetUp()
    {
        Logger.Write(LogLevel.DEBUG, "UrlSetUp");

        // ChannelId must parse as Int64; when no chat room is found, no URL is set and WebView2 is
        // not started, so SendJavaScript calls stay pending.
        ChatRoomInfo chatRoomInfo = _chatRoomMgr.GetChatRoomInfo(Int64.Parse(_voipInfo.ChannelId));
        if (chatRoomInfo != null)
        {
            string strLongType = AppUtilities.GetWriterNo();
            // For writer 123 in channel 456 of type 2 this gives the server address, then
            // /whiteboard.client.html?userid=123&roomid=456&client=works.pc&roomtype=2.
            string url = String.Format(
                "{0}/whiteboard.client.html?userid={1}&roomid={2}&client=works.pc&roomtype={3}",
                ServerConfig.NacoServer, strLongType, chatRoomInfo.ChannelId, (int)chatRoomInfo.ChannelType
            );

            // Rooms that are not multi-peer also pass the peer, for example appending
            // &otheruserid=789.
            if (!chatRoomInfo.IsMultiPeerRoom())
            {
                url = String.Format("{0}&otheruserid={1}", url, _voipInfo.PeerId);
            }

            _url = url;
            // Not awaited; the initialized event picks up _url and navigates.
            whiteboard.EnsureCoreWebView2Async();
        }
    }

    private void AddKeyBoardListener()
    {
        // Runs in every new document before its own scripts. It turns Ctrl+W, Escape and space
        // presses into posted messages and blocks browser keys such as reload, find, print, view
        // source, zoom and Ctrl+wheel zoom. Messages are posted as JSON text, which is why the
        // receiver parses twice.
        const string script =
            @"
                document.addEventListener('keydown', function(e){
                    if ((e.ctrlKey && (e.key === 'w' || e.key === 'W'))){
                        window.chrome.webview.postMessage(JSON.stringify({msg:'KeyboardShortcut.Ctrl+W'}));
                    }
                    else if (e.key === 'Escape'){
                        window.chrome.webview.postMessage(JSON.stringify({msg:'KeyboardShortcut.Escape'}));
                    }
                    else if (e.key === ' '){
                        window.chrome.webview.postMessage(JSON.stringify({msg:'KeyboardShortcut.SpaceBarDown'}));
                    }
                    else if (e.key === 'End' || e.key === 'F3' || e.key === 'F5' || e.key === 'F7' || e.key === 'F12'){
                        e.preventDefault();
                    }
                    else if (e.ctrlKey && (e.key === 'f' || e.key === 'F' || e.key === 'p' || e.key === 'P' || e.key === 'r' || e.key === 'R' || e.key === 'u' || e.key === 'U' || e.key === '+' || e.key === '-' || e.key === '=')){
                        e.preventDefault();
                    }
                    else if (e.ctrlKey && e.shiftKey && (e.key === 'i' || e.key === 'I' || e.key === 'p' || e.key === 'P' || e.key === 'r' || e.key === 'R')){
                        e.preventDefault();
                    }
                });
                
                document.addEventListener('keyup', function(e){
                    if (e.key === ' '){
                        window.chrome.webview.postMessage(JSON.stringify({msg:'KeyboardShortcut.SpaceBarUp'}));
                    }
                });

                document.addEventListener('wheel', function(e){
                    if (e.ctrlKey){
                        e.preventDefault();
                    }
                }, {
                        passive: false
                   }
                );";

        // Not awaited; it affects documents created after registration, so the init handler adds
        // it before Navigate.
        whiteboard.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script);
    }

    /// <summary>
    /// Order matters: handlers, dialog handling, the keyboard script and cookies are all set up
    /// before Navigate so the first page load gets them, and only then are waiting SendJavaScript
    /// calls released.
    /// </summary>
    private void MyWebView_CoreWebView2Initialized(
        WebView2 sender,
        CoreWebView2InitializedEventArgs args
    )
    {
        Logger.Write(LogLevel.DEBUG, "MyWebView_CoreWebView2Initialized");

        sender.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);

        sender.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
        sender.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;

        // Dialog
        sender.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false; //Disable the default JavaScript Dialog
        // With the default dialogs disabled, page alert and confirm calls come here instead of
        // showing native UI.
        sender.CoreWebView2.ScriptDialogOpening += Webview_Dialog;
        AddKeyBoardListener();   // for WhiteBoardView space control

        SetCookies();
        sender.CoreWebView2.Navigate(_url);

        // Releases every SendJavaScript call that was waiting for initialization.
        _isCoreInit.SetResult(true);
        _isResourceInit = true;
    }

    /// <summary>
    /// Forwards the dialog text to the app as a DialogAlert message.
    /// </summary>
    private void Webview_Dialog(CoreWebView2 sender, CoreWebView2ScriptDialogOpeningEventArgs e)
    {
        Logger.Write(LogLevel.DEBUG, "Webview_Dialog message: " + e.Message);
        MessageManager.Send(new WhiteBoardMessage(WhiteBoardMessage.MessageType.DialogAlert, e.Message));
    }

    /// <summary>
    /// Defines pcapp for the page; pcapp.invoke posts a JSON string holding msg and arg, and
    /// CoreWebView2_WebMessageReceived reads those two keys back.
    /// </summary>
    private async void CoreWebView2_NavigationStarting(
        CoreWebView2 sender,
        CoreWebView2NavigationStartingEventArgs args
    )
    {
        Logger.Write(LogLevel.DEBUG, "CoreWebView2_NavigationStarting");

        await sender.ExecuteScriptAsync(
            @"console.log('set up pcapp');const pcapp = {invoke:function(message,argument) {window.chrome.webview.postMessage(JSON.stringify({type:""message"", msg:message, arg:argument}));}};"
        );
    }

    /// <summary>
    /// Splits one name=value pair at the first '=' and appends to the ref strings, which callers
    /// pass empty. For "a=b=c" the key is "a" and the value "b=c"; text with no '=' becomes a key
    /// with an empty value.
    /// </summary>
    private void GetCookie(string node, ref string key, ref string value)
    {
        Logger.Write(LogLevel.DEBUG, "GetCookie " + _voipInfo.ChannelId);
        bool bValue = false;
        string strWork = node.Trim();
        for (int i = 0; i < strWork.Length; i++)
        {
            char c = strWork[i];

            if (bValue)
            {
                value = $"{value}{c}";
            }
            else
            {
                if (c == '=')
                {
                    bValue = true;
                }
                else
                {
                    key = $"{key}{c}";
                }
            }
        }
    }

    /// <summary>
    /// Copies the app's cookie string into WebView2 for the login server domain. For "k1=v1;
    /// JSESSIONID=x; k2=v2" it adds k1 and k2, and empty pieces from a trailing ';' are skipped.
    /// </summary>
    private void SetCookies()
    {
        string[] nodes = _voipInfo.Cookie.Trim().Split(';');
        foreach (var node in nodes)
        {
            string strKey = "";
            string strValue = "";
            GetCookie(node, ref strKey, ref strValue);
            Logger.Write(LogLevel.DEBUG, "SetCookies " + strKey);
            if (!String.IsNullOrEmpty(strKey) && !String.Equals(strKey, "JSESSIONID"))
            // exclude JSESSIONID
            {
                var sessionCookie =
                    whiteboard.CoreWebView2.CookieManager.CreateCookie(
                        strKey,
                        strValue,
                        "." + ServerConfig.LoginServerDomain,
                        "/"
                    );
                // Marked Secure with SameSite None so they are sent on cross-site requests over
                // HTTPS.
                sessionCookie.IsSecure = true;
                sessionCookie.SameSite = CoreWebView2CookieSameSiteKind.None;
                whiteboard.CoreWebView2.CookieManager.AddOrUpdateCookie(sessionCookie);
            }
        }
    }

    /// <summary>
    /// Handles every message the page posts. Because the page sends JSON text, WebMessageAsJson is
    /// a JSON string literal whose content is parsed a second time to read msg and arg. A message
    /// that is not a string, or fails to parse, still dispatches with an empty id, which matches no
    /// entry.
    /// </summary>
    private void CoreWebView2_WebMessageReceived(
        CoreWebView2 sender,
        CoreWebView2WebMessageReceivedEventArgs args
    )
    {
        // Drops messages whose scheme, host or port differ from the loaded whiteboard URL.
        if (!IsFromBoardOrigin(args.Source))
        {
            Logger.Write(LogLevel.ERROR, "CoreWebView2_WebMessageReceived ignored message from other origin");
            return;
        }

        string message = "";
        string strArgument = "";
        try
        {
            JsonDocument doc = JsonDocument.Parse(args.WebMessageAsJson);
            if (doc != null)
            {
                JsonElement root = doc.RootElement;
                if (root.ValueKind == JsonValueKind.String)
                {
                    string? strRoot = root.GetString();
                    if (strRoot != null)
                    {
                        JsonDocument docNode = JsonDocument.Parse(strRoot);
                        if (docNode != null)
                        {
                            var rootNode = docNode.RootElement;
                            JsonElement jsonElement;
                            if (rootNode.TryGetProperty("msg", out jsonElement) &&
                                               jsonElement.ValueKind == JsonValueKind.String
                            )
                            {
                                message = jsonElement.ToString();
                            }

                            if (rootNode.TryGetProperty("arg", out JsonElement jsonArg))
                            {
                                // For an object arg this is its raw JSON text, which the handlers
                                // parse again.
                                strArgument = jsonArg.ToString();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.ERROR, "CoreWebView2_WebMessageReceived exception: " + ex.Message);
        }

        // Not awaited; any exception thrown after its first await is not seen here.
        _RegistInvokeMessage(message, strArgument);
    }

    /// <summary>
    /// Compares only scheme, host and port, so two paths on the same server match while http and
    /// https differ; when _url is not set or not absolute every message is rejected.
    /// </summary>
    private bool IsFromBoardOrigin(string source)
    {
        if (!Uri.TryCreate(source, UriKind.Absolute, out Uri? sourceUri) ||
            !Uri.TryCreate(_url, UriKind.Absolute, out Uri? boardUri))
        {
            return false;
        }

        return Uri.Compare(sourceUri, boardUri, UriComponents.SchemeAndServer,
            UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Reads an optional bridgeCallback name from the argument, runs the handler chosen by the
    /// message's index in InvokeList, then calls the callback in the page. Only request.mycontact
    /// produces a return value; other messages that carry a callback get it called with no
    /// argument, because an empty strArgument formats as "callback();".
    /// </summary>
    private async Task _RegistInvokeMessage(string strMessageId, string argsDoc)
    {
        string strArgument = "";
        string bridgeCallback = "";
        JsonElement root = default(JsonElement);

        try
        {
            if (!String.IsNullOrEmpty(argsDoc))
            {
                JsonDocument doc = JsonDocument.Parse(argsDoc);
                if (doc != null)
                {
                    root = doc.RootElement;
                    if (root.TryGetProperty("bridgeCallback", out JsonElement jsonBridgeCallback) &&
                        jsonBridgeCallback.ValueKind == JsonValueKind.String
                    )
                    {
                        bridgeCallback = jsonBridgeCallback.ToString();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Write(
                LogLevel.ERROR,
                "_RegistInvokeMessage exception: " + ex.Message
            );
        }

        // Unknown ids give -1, and "log" at index 5 has no case, so both go to default and only
        // the callback step runs.
        int nIndex = InvokeList.IndexOf(strMessageId);
        switch (nIndex)
        {
            case 0: // request.download
                _HandleSave(argsDoc);
                break;

            case 1: // request.mycontact
                strArgument = _OnRequestMyInfo(argsDoc);
                break;

            case 2: // show.editpremission.toast
                _OnEditPremissionChanged(argsDoc);
                break;

            case 3: // ready
                _SetChangeHost(); // async. Don't chang location. It's for change host from background to front.
                _SetLanguage(); // async. Don't change location.
                break;

            case 4: // UIReady
                _SetEditStatus(_isEdit);
                _SetZoomBarVisibility(_isEdit);
                break;

            case 6: //set.snapshot
                // Runs on a worker thread, so HandleSnapshot and its message run off the UI
                // thread; the argument must be an object with a snapshot property holding base64
                // image data.
                Task.Run(() => {
                    JsonNode buffer = JsonNode.Parse(argsDoc)["snapshot"];
                    HandleSnapshot(buffer.ToString());
                });

                break;

            case 7: // "KeyboardShortcut.Ctrl+W"
            case 8: // "KeyboardShortcut.Escape"
                // These cases return early, so no bridge callback runs for keyboard messages.
                HandleCloseShortcut();
                return;

            case 9: // "KeyboardShortcut.SpaceBarDown"
                HandleSpaceBarPress(false);
                return;
            case 10: // "KeyboardShortcut.SpaceBarUp"
                HandleSpaceBarPress(true);
                return;

            default:
                break;
        }

        if (string.Compare(strArgument, "NO_ARG") == 0)
        {
            await whiteboard.CoreWebView2.ExecuteScriptAsync(
                string.Format("{0}();", bridgeCallback)
            );
        }
        else if (!string.IsNullOrEmpty(bridgeCallback))
        {
            // #. bridge.callback(arg)
            Logger.Write(LogLevel.DEBUG, "_RegistInvokeMessage ExecuteScriptAsync ret $" + strArgument);
            // strArgument is inserted as a JavaScript expression, so the JSON object from
            // _OnRequestMyInfo arrives in the page as an object literal, for example
            // callback({"contactNo":123,...}).
            await whiteboard.CoreWebView2.ExecuteScriptAsync(
                string.Format("{0}({1});", bridgeCallback, strArgument)
            );
        }
    }

    /// <summary>
    /// Only the current share host can close the whiteboard window with these keys; for others the
    /// key press has no effect.
    /// </summary>
    private void HandleCloseShortcut()
    {
        Logger.Write(LogLevel.DEBUG, "WhiteBoardView HandleCloseShortcut " + _voipInfo.ChannelId);
        if (VoipService.Instance.GetSShareModule().IsShareHost(AppUtilities.GetWriterNo()))
        {
            MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.CloseWhiteBoardWindow, ""));
        }
    }

    /// <summary>
    /// isUp true sends KeyUp; the keydown message passes false and can repeat while the key is
    /// held.
    /// </summary>
    private void HandleSpaceBarPress(bool isUp)
    {
        Logger.Write(LogLevel.DEBUG, $"WhiteBoardView HandleSpaceBarPress {_voipInfo.ChannelId}: {isUp}");
        MessageManager.Send(new VoipEventMessage() { EventType = VoipEventType.SpacebarPressing, Message = isUp ? "KeyUp" : "KeyDown" });
    }

    /// <summary>
    /// ExecuteScriptAsync returns the result JSON-encoded, so strings come back quoted and an
    /// undefined result comes back as null.
    /// </summary>
    private async Task<string> SendJavaScript(string javaScript)
    {
        await _isCoreInit.Task;
        Logger.Write(LogLevel.DEBUG, "SendJavaScript:  " + javaScript);
        return await whiteboard.CoreWebView2.ExecuteScriptAsync(javaScript);
    }

    /// <summary>
    /// Turns a base64 image into a raw 32-bit frame and publishes it. The quotes that
    /// ExecuteScriptAsync puts around strings are trimmed first; invalid base64 throws
    /// FormatException to the caller, and an empty string is ignored.
    /// </summary>
    private void HandleSnapshot(string buffer)
    {
        buffer = buffer.Trim('\"');
        byte[] image = Convert.FromBase64String(buffer);

        if (image != null && image.Length > 0)
        {
            unsafe
            {
                Bitmap temp = new Bitmap(new MemoryStream(image));

                // The lock covers the whole try block, so copying and sending never overlap
                // between callers.
                lock (_snapshotLock)
                try {
                    // Format32bppArgb lays each pixel out in memory as blue, green, red, alpha,
                    // which is the B8G8R8A8 order declared for the frame.
                    BitmapData bitmapData = temp.LockBits(
                        new Rectangle(0, 0, temp.Width, temp.Height),
                        ImageLockMode.ReadOnly,
                        PixelFormat.Format32bppArgb);

                    // Tightly packed size with no row padding, for example 1920 x 1080 x 4 =
                    // 8,294,400 bytes.
                    int bufferLength = (int)(bitmapData.Width * bitmapData.Height * 4);

                    // Any change in size reallocates; otherwise the existing buffer is overwritten
                    // in place, including the one held by earlier messages.
                    if (_targetSub.Buffer == null || _targetSub.DataLength != bufferLength
                        || _targetSub.Width != (uint)bitmapData.Width || _targetSub.Height != (uint)bitmapData.Height) {
                        _targetSub.Buffer = new byte[bufferLength];
                        _targetSub.DataLength = (uint)bufferLength;
                        _targetSub.Width = (uint)bitmapData.Width;
                        _targetSub.Height = (uint)bitmapData.Height;
                        _targetSub.Format = Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized;
                    }

                    byte* bitmapPointer = (byte*)bitmapData.Scan0;
                    int index = 0;
                    for (int y = 0; y < bitmapData.Height; y++) {
                        // Only Width x 4 bytes are copied per row, while the pointer advances by
                        // Stride, which skips any row padding in the locked bitmap.
                        int loopEnd = bitmapData.Width * 4;
                        for (int x = 0; x < loopEnd; x = x + 4) {
                            _targetSub.Buffer[index++] = *(bitmapPointer + x);
                            _targetSub.Buffer[index++] = *(bitmapPointer + x + 1);
                            _targetSub.Buffer[index++] = *(bitmapPointer + x + 2);
                            _targetSub.Buffer[index++] = *(bitmapPointer + x + 3);
                        }
                        bitmapPointer += bitmapData.Stride;
                    }


                    temp.UnlockBits(bitmapData);

                    WhiteBoardMessage msg = new WhiteBoardMessage(WhiteBoardMessage.MessageType.Snapshot, "");
                    msg.SnapshotFrame = _targetSub;
                    // Sent while _snapshotLock is still held and on whichever thread called
                    // HandleSnapshot.
                    MessageManager.SendOnCurrentThread(msg);
                }
                finally {
                    if (temp != null)
                    {
                        ((IDisposable)temp).Dispose();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the page's permission to the app. It re-sends edit status only when the page grants
    /// editing and the local state is still editable, and it never sends false, while JSON that
    /// fails to parse is ignored.
    /// </summary>
    private void _OnEditPremissionChanged(string strData)
    {
        Logger.Write(LogLevel.DEBUG, "_OnEditPremissionChanged " + _voipInfo.ChannelId);
        if (JsonUtil.TryParseJson(strData, out EditPermission editPermission))
        {
            if (editPermission.CanEdit && _isEdit)
            {
                _SetEditStatus(true);
            }

            MessageManager.SendOnCurrentThread(
                new WhiteBoardMessage(WhiteBoardMessage.MessageType.EditPermission, "")
                {
                    EditPermission = editPermission
                }
            );
        }
    }

    /// <summary>
    /// Forwards the image to the app as a SaveImage message; writing the file is done by the static
    /// SaveWhiteBoardImage, which also needs a window handle.
    /// </summary>
    private void _HandleSave(string strData)
    {
        Logger.Write(LogLevel.DEBUG, "_HandleSave " + _voipInfo.ChannelId);
        if (JsonUtil.TryParseJson(strData, out SaveImage savedImage))
        {
            MessageManager.SendOnCurrentThread(
                new WhiteBoardMessage(WhiteBoardMessage.MessageType.SaveImage, "")
                {
                    SavedImage = savedImage
                }
            );
        }
    }

    /// <summary>
    /// Tells the page who hosts the share: the local writer number if this user is host, otherwise
    /// the current host's number, written unquoted as a number.
    /// </summary>
    public async Task<string> _SetChangeHost()
    {
        Logger.Write(LogLevel.DEBUG, "_SetChangeHost");

        string strLongType = AppUtilities.GetWriterNo();
        string strLang = "";
        if (VoipService.Instance.GetSShareModule().IsShareHost(strLongType))
        {
            strLang = string.Format("window._boardBridge.changeHost({0})", strLongType
            );
        }
        else
        {
            strLang = string.Format("window._boardBridge.changeHost({0})",
                VoipService.Instance.GetSShareModule().GetCurrentShareHostNo()
            );
        }

        return await SendJavaScript(strLang);
    }

    /// <summary>
    /// Ignores strData and returns the serialized user info, for example
    /// {"contactNo":123,"domainId":0,...}.
    /// </summary>
    private string _OnRequestMyInfo(string strData)
    {
        Logger.Write(LogLevel.DEBUG, "_OnRequestMyInfo $" + strData);
        return System.Text.Json.JsonSerializer.Serialize(
            whiteBoardInfo, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
    }

    private string GetContactLangKey(string Language)
    {
        Logger.Write(LogLevel.DEBUG, "GetContactLangKey " + _voipInfo.ChannelId);
        return Utilities.ConvertToWebLanguage(Language);
    }

    /// <summary>
    /// Interpreters are always forced to read-only; the stored state is updated before the script
    /// is sent, and the writer number must parse as Int64.
    /// </summary>
    public async Task<string> _SetEditStatus(bool estatus)
    {
        long longType = Int64.Parse(AppUtilities.GetWriterNo());

        if (_participantDataMgr.IsInterpreter(longType))
        {
            estatus = false; //interpreter can't edit.
        }

        _isEdit = estatus;
        string strLang = String.Format("window._boardBridge.setEditStatus({0})",
            estatus ? "true" : "false"
        );

        var ret = await SendJavaScript(strLang);
        Logger.Write(LogLevel.DEBUG, "_SetEditStatus ret: " + ret);
        return ret;
    }

    /// <summary>
    /// Also overwrites _isEdit, so calling it with a value different from the edit status changes
    /// what later UIReady and permission messages use.
    /// </summary>
    public async Task<string> _SetZoomBarVisibility(bool isShowed)
    {
        string strLang = String.Format("window._boardBridge.setZoomBarVisibility({0})",
                isShowed ? "true" : "false"
        );

        _isEdit = isShowed;

        var ret = await SendJavaScript(strLang);

        Logger.Write(LogLevel.DEBUG, "_SetZoomBarVisibility: " + ret);

        return ret;
    }

    /// <summary>
    /// Ties Release to the parent window's Closed event.
    /// </summary>
    public void SetParentWindow(WindowEx wnd)
    {
        Logger.Write(LogLevel.DEBUG, "SetParentWindow");

        wnd.Closed += (o, e) => {
            Release();
        };
    }

    /// <summary>
    /// Sends the app language converted to the page's key, written as a quoted JavaScript string.
    /// </summary>
    private async Task<string> _SetLanguage()
    {
        Logger.Write(LogLevel.DEBUG, "_SetLanguage");
        string strLang = String.Format("window._boardBridge.setLanguage(\"{0}\")",
            GetContactLangKey(AppLanguage.CurrentLanguage)
        );

        var ret = await SendJavaScript(strLang);
        Logger.Write(LogLevel.DEBUG, "_SetLanguage: " + ret);
        return ret;
    }

    /// <summary>
    /// Asks the page to quit without waiting for it, detaches the handlers and closes the control,
    /// then clears the shared instance so GetInstance creates a new one.
    /// </summary>
    public void Release()
    {
        Logger.Write(LogLevel.DEBUG, "Release whiteboard");

        if (whiteboard == null)
        {
            return;
        }

        whiteboard.CoreWebView2Initialized -= MyWebView_CoreWebView2Initialized;

        if (whiteboard.CoreWebView2 != null)
        {
            SendJavaScript("window._boardBridge.quit()");

            whiteboard.CoreWebView2.WebMessageReceived -= CoreWebView2_WebMessageReceived;
            whiteboard.CoreWebView2.NavigationStarting -= CoreWebView2_NavigationStarting;
            whiteboard.Close();
        }
        _isResourceInit = false;

        ReleaseWhiteboard();
    }

    private static void ReleaseWhiteboard()
    {
        _whiteBoard = null;
    }

    /// <summary>
    /// e is the new DPI; 144 gives a scale of 1.5, so an 800 x 600 panel becomes 1200 x 900. The
    /// sender must be a Grid or the cast yields null.
    /// </summary>
    private void DpiChangedEvent(object sender, float e)
    {
        Grid panel = sender as Grid;
        _displayScale = e / 96f;
        var newWidth = panel.ActualWidth * _displayScale;
        var newHeight = panel.ActualHeight * _displayScale;
        UpdateWhiteBoardSize(newWidth, newHeight);
    }

    /// <summary>
    /// Uses the last known DPI scale, which stays 1 until a DPI change arrives.
    /// </summary>
    private void SizeChangedEvent(object sender, SizeChangedEventArgs e)
    {
        var newWidth = e.NewSize.Width * _displayScale;
        var newHeight = e.NewSize.Height * _displayScale;
        UpdateWhiteBoardSize(newWidth, newHeight);
    }

    /// <summary>
    /// Sizes are only assigned when they differ, so unchanged sizes trigger no layout pass.
    /// </summary>
    private void UpdateWhiteBoardSize(double width, double height)
    {
        if (whiteboard.Width != width || whiteboard.Height != height)
        {
            whiteboard.Width = width;
            whiteboard.Height = height;
        }
    }
}
