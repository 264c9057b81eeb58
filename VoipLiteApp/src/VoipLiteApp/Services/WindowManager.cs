/*
 * Keeps at most one cached instance per window type, creating windows on demand and removing them
 * from the cache when they close. Init hooks each new window's root Grid for Loaded and keyboard
 * accelerators and hooks its Closed event; CloseWindow removes those handlers and releases the
 * cache entry. A language change from the EventCenter is handled on the UI thread by redrawing
 * every cached window. The static ActiveWindow forces a window to the front by making it topmost
 * for a moment.
 */
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using VoipLiteApp.Models;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Views.Main;
using Windows.Graphics;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using WinUIEx;

namespace VoipLiteApp.Services
{
    public class WindowManager
    {
        /// <summary>
        /// Bring window to front and then set TopMost value to original  
        /// </summary>
        /// <param name="window">Target window</param>
        /// <param name="isAlwaysOnTop">The Target window TopMost value</param>
        public static void ActiveWindow(WindowBase window, bool isAlwaysOnTop = false)
        {
            // Making the window topmost before activating lets it rise above other apps' windows.
            // The flag is then put back unless the caller wants it to stay on top.
            WindowExtensions.SetIsAlwaysOnTop(window, true);
            window.ActiveWindow();
            window.BringToFront();

            if (!isAlwaysOnTop)
            {
                WindowExtensions.SetIsAlwaysOnTop(window, false);
            }
        }

        private readonly CacheManager _cacheManager = new();
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();

        public WindowManager()
        {
            // The registration is removed only in the finalizer, so the EventCenter keeps calling
            // this instance until it is collected.
            EventCenter.EventCenter.Register(this, OnDisplayLanguageChanged, EventMessageType.DisplayLanguageChanged);
        }

        ~WindowManager()
        {
            EventCenter.EventCenter.Unregister(this, EventMessageType.DisplayLanguageChanged);
        }

        public void OnDisplayLanguageChanged(object a, EventCenterMessage message)
        {
            if (message.Type != EventMessageType.DisplayLanguageChanged)
            {
                return;
            }

            // Both the resource switch and the redraw touch XAML, so they run on the UI thread. A
            // cached item that is not a WindowBase passes null to ForceReDraw.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                ResourceManager.OnLanguageChanged(message.Message);
                foreach (var vm in _cacheManager.GetValuesList())
                {
                    ResourceManager.ForceReDraw((vm as WindowBase)?.Content);
                }
            });
        }

        /// <summary>
        ///  Close window
        /// </summary>
        /// <typeparam name="TWindow">Window that is closing</typeparam>
        public void Close<TWindow>() where TWindow : WindowBase,new()
        {
            // Does nothing when no window of this type is cached. Hide runs before Close, and
            // Close also raises Closed, which reaches CloseWindow.
            var window = _cacheManager.GetCacheObject<TWindow>();
            if (window == null)
            {
                return;
            }
            window.Hide();
            window.Close();
            Release(window);
        }

        /// <summary>
        ///  Move window to front
        /// </summary>
        /// <typeparam name="TWindow">Window that is to move front</typeparam>
        public TWindow ActiveWindow<TWindow>() where TWindow : WindowBase,new()
        {
            var window = Init<TWindow>();
            window.ActiveWindow();
            return window;
        }

        /// <summary>
        /// Get window from cache
        /// </summary>
        /// <typeparam name="TWindow">Type of window</typeparam>
        /// <returns>TWindow element</returns>
        /// <summary>Closes the window when it is open, else opens and activates it; true when it opened.</summary>
        public bool ToggleWindow<TWindow>() where TWindow : WindowBase,new()
        {
            // A cached instance counts as open, so a window that is hidden but still cached is
            // closed rather than shown.
            if (GetWindow<TWindow>() != null)
            {
                Close<TWindow>();
                return false;
            }
            ActiveWindow<TWindow>();
            return true;
        }

        /// <summary>The system cursors a window can show over its content.</summary>
        public enum WindowCursorType
        {
            Arrow,
            SizeWestEast,
        }

        public TWindow GetWindow<TWindow>() where TWindow : WindowBase,new()
        {
            // Returns null when no window of this type is cached.
            return _cacheManager.GetCacheObject<TWindow>();
        }

        /// <summary>
        /// Move window
        /// </summary>
        /// <typeparam name="TWindow">Type of window</typeparam>
        /// <param name="pos">The position of the upper-left corner of the window</param>
        public void MoveWindow<TWindow>(PointInt32 pos) where TWindow : WindowBase,new()
        {
            var window = _cacheManager.GetCacheObject<TWindow>();
            window?.AppWindow.Move(pos);
        }

        /// <summary>
        /// Set window to center on screen
        /// </summary>
        /// <typeparam name="TWindow">Type of window</typeparam>
        public void CenterOnScreen<TWindow>() where TWindow : WindowBase,new()
        {
            var window = _cacheManager.GetCacheObject<TWindow>();
            if (window == null)
            {
                return;
            }
            window.CenterScreen();
        }

        public void CenterOnWindow<TWindow>(nint refHwnd) where TWindow : WindowBase,new()
        {
            var window = _cacheManager.GetCacheObject<TWindow>();
            if (window == null)
            {
                return;
            }
            NativeHelper.GetWindowRectW(new HandleRef(null, refHwnd), out var vpRc);
            
            // Converts the reference window's DPI to a scale factor against 96. For example, with
            // rect left 100, right 1100, top 0, bottom 800, DPI 144 (scaling 1.5) and a 400x300
            // window, x = 100 + 500 - 300 = 300 and y = 0 + 400 - 225 = 175.
            var scaling = NativeHelper.GetDpiForWindowW(refHwnd) / 96d;
            double x = vpRc.Left + ((vpRc.Right - vpRc.Left) / 2.0) - (scaling * window.Width / 2);
            double y = vpRc.Top + ((vpRc.Bottom - vpRc.Top) / 2.0) - (scaling * window.Height / 2);
            
            // The doubles are truncated toward zero by the int casts; MoveWindow is a no-op if the
            // window left the cache in between.
            MoveWindow<TWindow>(new PointInt32
            {
                X = (int)x,
                Y = (int)y
            });
        }

        public TWindow Init<TWindow>() where TWindow : WindowBase,new()
        {
            // Returns the existing instance, so a second call for the same type never creates
            // another window or adds duplicate handlers.
            var window = _cacheManager.GetCacheObject<TWindow>();
            if (window != null)
            {
                return window;
            }
            
            window = new TWindow();
            // The window's Content must be a Grid because the handlers below are attached to it.
            var content = ((Window)window).Content as Grid;
            
            content.Loaded += WindowsContent_Loaded;
            content.ProcessKeyboardAccelerators +=
                (sender, args) => { this.WindowsContent_ProcessKeyboardAccelerators(args, (WindowBase)window); };
            ((Window)window).Closed += CloseWindow;
            // Cached only after the handlers are attached, so every cached window carries them.
            _cacheManager.Cache(window);

            return window;
        }

        private void WindowsContent_ProcessKeyboardAccelerators(ProcessKeyboardAcceleratorEventArgs args,
            WindowBase window)
        {
            var windowName = window.GetType().Name;
            // The listed call, meeting, share and whiteboard windows are exempt. Every other
            // window closes on Ctrl+W or a bare Escape; the modifier checks are exact equality, so
            // Ctrl+Shift+W does not match.
            if (!string.Equals(windowName, "ConferenceView") &&
                !string.Equals(windowName, "SingleCallView") &&
                !string.Equals(windowName, "AudioSingleLaunchView") &&
                !string.Equals(windowName, "VideoSingleLaunchView") &&
                !string.Equals(windowName, "SShareToolBar") &&
                !string.Equals(windowName, "WhiteBoardWindow"))
            {
                if ((args.Modifiers == Windows.System.VirtualKeyModifiers.Control && args.Key == Windows.System.VirtualKey.W) || (args.Modifiers == Windows.System.VirtualKeyModifiers.None && args.Key == Windows.System.VirtualKey.Escape))
                {
                    window.Hide();
                    // Closing here raises Closed, so CloseWindow removes the handlers and the
                    // cache entry.
                    window.Close();
                }
            }
        }

        private void WindowsContent_Loaded(object sender, RoutedEventArgs e)
        {
            ResourceManager.ForceReDraw(sender as Grid);
            // A null module handle with LoadCursorW selects one of the predefined system cursors,
            // which becomes the current cursor once the content loads.
            NativeHelper.SetCursorW(NativeHelper.LoadCursorW(IntPtr.Zero, 32512));
        }

        /// <summary>
        /// Release window from cache
        /// </summary>
        /// <param name="window"></param>
        private void Release(WindowBase window)
        {
            _cacheManager.UnCache(window);
        }

        /// <summary>
        /// Close window event
        /// </summary>
        /// <param name="sender">Event owner</param>
        /// <param name="args">Event</param>
        private void CloseWindow(object sender, WindowEventArgs args)
        {
            // Removing these handlers keeps the manager from holding on to the closed window; the
            // cache entry is then released.
            var window = sender as WindowBase;
            (((Window)window).Content as Grid).Loaded -= WindowsContent_Loaded;
            ((Window)window).Closed -= CloseWindow;
            Release(window);
        }
    }
}
