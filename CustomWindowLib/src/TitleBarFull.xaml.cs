using System;
using System.Collections.Generic;
using TransparentDragControl;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System.Drawing;
using WinUIEx;
using Path = System.IO.Path;
using Microsoft.UI.Xaml.Media.Imaging;
using System.Runtime.InteropServices;

namespace CustomWindowLib
{
    public sealed partial class TitleBarFull : UserControl
    {
        /// <summary>
        /// Base DPI at which one view unit equals one physical pixel.
        /// </summary>
        private const double defaultDPI = 96.0;

        // delegate method for HITTEST USER32 delegate: CallBk
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool CallBk(int cmd, int val);

        /// <summary>
        /// Extra rects the caller wants kept clickable, already in physical pixels and right/bottom
        /// form; each one is re-sent to the drag area every time the callback runs.
        /// </summary>
        private readonly List<Rectangle> rectangles = new();

        // Important variables for the TransparentDrag class & mouse input gemoetry
        private TransparentDrag dragArea;
        /// <summary>
        /// Held in a field so the delegate stays reachable for as long as native code may call the
        /// pointer made from it; a local alone could be collected.
        /// </summary>
        private CallBk? cbNative;
        private Window? hostWindow;

        /// <summary>
        /// None shows no caption buttons; UpdateCaptionButtons lists no case for it, so the panel
        /// ends up empty.
        /// </summary>
        public enum CaptionButtonsType
        {
            CloseOnly,
            CloseMin,
            CloseMax,
            CloseMinMax,
            None
        }

        public Thickness BtnPadding { get; set; }
        public string MinBtnSource { get; set; }
        public string MinBtnHoverSource { get; set; }
        public string Min2BtnSource { get; set; }
        public string Min2BtnHoverSource { get; set; }
        public string MaxBtnSource { get; set; }
        public string MaxBtnHoverSource { get; set; }
        public string CloseBtnSource { get; set; }
        public string CloseBtnHoverSource { get; set; }

        // DependencyProperty
        static readonly DependencyProperty SourceIconProperty =
            DependencyProperty.Register("SourceIcon", typeof(ImageSource), typeof(TitleBarFull), new PropertyMetadata(null));

        /// <summary>
        /// Changing this value rebuilds the button panel through OnCaptionButtonsStyleChanged. The
        /// default, CloseMinMax, raises no change callback, so the buttons stay in their XAML
        /// layout.
        /// </summary>
        static readonly DependencyProperty CaptionButtonsStyleProperty =
            DependencyProperty.Register("CaptionButtonsStyle", typeof(CaptionButtonsType), typeof(TitleBarFull), new PropertyMetadata(CaptionButtonsType.CloseMinMax, OnCaptionButtonsStyleChanged));

        public TitleBarFull()
        {
            this.InitializeComponent();

            // some default settings (DARK theme)
            BtnPadding = new(0);
            MinBtnSource = $"Assets/windows_min_btn_wh.png";
            MinBtnHoverSource = $"Assets/windows_min_btn_wh_hover.png";
            Min2BtnSource = $"Assets/windows_min2_btn_wh.png";
            Min2BtnHoverSource = $"Assets/windows_min2_btn_wh_hover.png";
            MaxBtnSource = $"Assets/windows_max_btn_wh.png";
            MaxBtnHoverSource = $"Assets/windows_max_btn_wh_hover.png";
            CloseBtnSource = $"Assets/windows_x_btn_wh.png";
            CloseBtnHoverSource = $"Assets/windows_x_btn_wh_hover.png";

            // Setting this through the property collapses MaxMin and shows MaxMax before any
            // window state is known.
            IsMaximized = false;

            this.Unloaded += TitleBarFull_Unloaded;
        }

        private void ChangeMaximizeButtonStyle(Window sender)
        {
            if (sender.AppWindow != null &&
                sender.AppWindow.Presenter is OverlappedPresenter overlappedPresenter)
            {
                // The checks against IsMaximized make the setter run only on a real change, so the
                // button images are not rebuilt on every AppWindow change.
                if (overlappedPresenter.State == OverlappedPresenterState.Maximized && !IsMaximized)
                {
                    IsMaximized = true;
                }
                else if (overlappedPresenter.State == OverlappedPresenterState.Restored && IsMaximized)
                {
                    IsMaximized = false;
                }
            }
        }

        private void UpdateCaptionButtons()
        {
            // The named buttons are detached and re-added in left-to-right order, Min, Max, Close;
            // None leaves the panel empty, so the callback adds no button rects.
            CaptionButtons.Children.Clear();

            if (CaptionButtonsStyle == CaptionButtonsType.CloseOnly)
            {
                CaptionButtons.Children.Add(Cls);
            }
            else if (CaptionButtonsStyle == CaptionButtonsType.CloseMax)
            {
                CaptionButtons.Children.Add(Max);
                CaptionButtons.Children.Add(Cls);
            }
            else if (CaptionButtonsStyle == CaptionButtonsType.CloseMin)
            {
                CaptionButtons.Children.Add(Min);
                CaptionButtons.Children.Add(Cls);
            }
            else if (CaptionButtonsStyle == CaptionButtonsType.CloseMinMax)
            {
                CaptionButtons.Children.Add(Min);
                CaptionButtons.Children.Add(Max);
                CaptionButtons.Children.Add(Cls);
            }
        }

        // ADD EXCLUSIVE RECTS
        // ADD EXCLUSIVE RECTS
        // ADD EXCLUSIVE RECTS

        public void ClearExclusiveRectsList()
        {
            rectangles.Clear();
        }

        // Note that the host window can NOT be minimized or hidden
        public bool AddExclusiveRect(double x, double y, double cx, double cy)
        {
            // Without a host there is no DPI to scale by, so nothing is stored and false tells the
            // caller to retry after Initialize.
            if (hostWindow is null) return false; // return false if this method is called before Initialize()

            // The host DPI over 96 turns view units into physical pixels; at 120 DPI the factor is
            // 1.25, so x = 10 becomes 13 after rounding.
            var dpi = hostWindow.GetDpiForWindow() / defaultDPI;
            // Width and Height hold the right and bottom edges (x + cx, y + cy), not the extent,
            // because SetExclRect receives edges; a 30-wide rect at x = 10 stores Width = 40 at 96
            // DPI.
            var rect = new Rectangle
            {
                X = (int)Math.Round(x * dpi),
                Y = (int)Math.Round(y * dpi),
                Width = (int)Math.Round((x + cx) * dpi),
                Height = (int)Math.Round((y + cy) * dpi)
            };

            // The pixel values are fixed at add time, so a later DPI change leaves stored rects at
            // the old scale until they are cleared and added again.
            rectangles.Add(rect);
            return true;
        }

        public void ForceUpdate()
        {
            if (hostWindow is null) return;
            // Resizes the drag strip to the current control width, for callers that changed the
            // layout without a SizeChanged event.
            OnSizeChange();
        }

        // called in Page
        // called in Page
        // called in Page
        public void Initialize(WindowEx host, TransparentDrag drag, ElementTheme bgTheme = ElementTheme.Dark)
        {
            // Light backgrounds use a second image set with negative padding, so the images grow
            // past the 32-unit button box. The assignments run before the x:Bind bindings first
            // read these properties.
            if (bgTheme == ElementTheme.Light)
            {
                // if LIGHT theme is enabled, use icons for light backgrounds
                // reset some values
                BtnPadding = new(-2.5);
                MinBtnSource = $"Assets/btn_windows_min.png";
                MinBtnHoverSource = $"Assets/btn_windows_min_over.png";
                Min2BtnSource = $"Assets/btn_windows_min2.png";
                Min2BtnHoverSource = $"Assets/btn_windows_min2_over.png";
                MaxBtnSource = $"Assets/btn_windows_max.png";
                MaxBtnHoverSource = $"Assets/btn_windows_max_over.png";
                CloseBtnSource = $"Assets/btn_windows_x.png";
                CloseBtnHoverSource = $"Assets/btn_windows_x_over.png";
            }

            dragArea = drag;
            hostWindow = host;
            // Subscribing here keeps the maximize state and the drag strip width in step with
            // resizes and state changes of the host.
            host.AppWindow.Changed += TitleBarFull_Changed;

            // Create the USER32 BACK CALL delegate passed to and invoked by the C++ dll
            // implements the shortcut lambda expression into a "named" method for delegate: CallBk
            cbNative = (cmd, _) =>
            {
                // The DPI is read on every call so exclusion rects follow the window when it moves
                // to a monitor with a different scale.
                var dpi = hostWindow.GetDpiForWindow() / defaultDPI;
                // add hit test geometry for default window buttons
                // if buttons are presented in TitleBar
                if (CaptionButtons.Children.Contains(Min))
                {
                    // The LEFT coordinate
                    var x = this.ActualWidth - Content.Padding.Right - (Cls.Width + Cls.Margin.Left + Cls.Margin.Right) -
                        (CaptionButtons.Children.Contains(Max) ? (Max.Width + Max.Margin.Left + Max.Margin.Right) : 0)
                        - (Min.Width + Min.Margin.Right);

                    // The TOP coordinate
                    var y = (this.Height - Min.Height) / 2.0;
                    // The RIGHT coordinate
                    var cx = x + Min.Width;
                    // The BOTTOM coordinate
                    var cy = y + Min.Height;

                    // Each rect goes in as left, top, right, bottom in physical pixels, the same
                    // edge form AddExclusiveRect stores.
                    dragArea.SetExclRect((int)Math.Round(x * dpi), (int)Math.Round(y * dpi), (int)Math.Round(cx * dpi), (int)Math.Round(cy * dpi));
                }

                if (CaptionButtons.Children.Contains(Max))
                {
                    // The LEFT coordinate
                    var x = this.ActualWidth - Content.Padding.Right - (Cls.Width + Cls.Margin.Left + Cls.Margin.Right) -
                        (CaptionButtons.Children.Contains(Max) ? (Max.Width + Max.Margin.Right) : 0);

                    // The TOP coordinate
                    var y = (this.Height - Max.Height) / 2.0;
                    // The RIGHT coordinate
                    var cx = x + Max.Width;
                    // The BOTTOM coordinate
                    var cy = y + Max.Height;

                    dragArea.SetExclRect((int)Math.Round(x * dpi), (int)Math.Round(y * dpi), (int)Math.Round(cx * dpi), (int)Math.Round(cy * dpi));
                }

                if (CaptionButtons.Children.Contains(Cls))
                {
                    // Close sits at the right edge, so its left edge is the control width minus
                    // padding, its right margin and its width; the 40-high bar with 32-high
                    // buttons gives y = 4.
                    var x = this.ActualWidth - Content.Padding.Right - (Cls.Width + Cls.Margin.Right);
                    var y = (this.Height - Cls.Height) / 2.0;
                    var cx = x + Cls.Width;
                    var cy = y + Cls.Height;

                    dragArea.SetExclRect((int)Math.Round(x * dpi), (int)Math.Round(y * dpi), (int)Math.Round(cx * dpi), (int)Math.Round(cy * dpi));
                }

                // add hit test geometry for customized user buttons, if any
                foreach (Rectangle r in rectangles)
                {
                    // Stored rects are already scaled and already in edge form, so they pass
                    // through unchanged.
                    dragArea.SetExclRect(r.X, r.Y, r.Width, r.Height);
                }

                // Once this function returns true, the TransparentDrag class will rebind this new callback method
                // Otherwise the TransparentDrag class will use the same callback method: (cmd, val) => { return false; }
                return true;
            };

            // We can not pass a delegate instance to another language (like in C++) or another Universal C# HostBase API, cuz it is built upon a
            // technology called: COM, "Component Object Model", and COM only accepts IntPtr
            // so we have to convert a C# callback delegate type into a native function pointer to a subroutine (i.e., HITTEST callback) and
            // pass it to another component that actually is also written in a different language, e.g., C & C++ (i.e., USER32 API - as compared
            // to the familar Windows API). for consumers using the API, what they need to do is:
            // 1. call "Marshal.GetFunctionPointerForDelegate" to convert a C# delegate to a native function pointer
            // 2. pass this IntPtr to the destination HostBase API component, e.g., USER32
            nint cbNativePtr = Marshal.GetFunctionPointerForDelegate(cbNative);
            // Attach takes the client width in physical pixels straight from AppWindow, while the
            // height is the 40-unit bar scaled by DPI; at 144 DPI the strip is 60 pixels tall.
            dragArea.Attach(host.GetWindowHandle(), cbNativePtr, 0, 0, host.AppWindow.ClientSize.Width, (int)Math.Round(this.Height * host.GetDpiForWindow() / defaultDPI));

            OnSizeChange();
        }

        private void TitleBarFull_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the subscription Initialize made, so an unloaded bar no longer follows the host.
            if (hostWindow?.AppWindow != null)
                hostWindow.AppWindow.Changed -= TitleBarFull_Changed;
        }

        private void TitleBarFull_Changed(AppWindow sender, AppWindowChangedEventArgs args)
        {
            // Null ref bug
            if (hostWindow is null) return;
            
            ChangeMaximizeButtonStyle(hostWindow);
            // The width is taken from the window client size here, while OnSizeChange uses the
            // control's own width; both are in physical pixels.
            dragArea?.Move(0, 0, hostWindow.AppWindow.ClientSize.Width, (int)Math.Round(this.Height * hostWindow.GetDpiForWindow() / defaultDPI), false);
        }

        /// <summary>
        /// For resize TitleBar events
        /// For resize TitleBar events
        /// For resize TitleBar events
        /// </summary>
        private void TitleBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChange();
        }

        private void OnSizeChange()
        {
            // Null ref bug
            if (hostWindow is null) return;
            var dpi = hostWindow.GetDpiForWindow() / defaultDPI;
            // The drag strip always starts at the window origin, so the bar is expected to sit at
            // the top-left of the client area.
            dragArea?.Move(0, 0, (int)Math.Round(this.ActualWidth * dpi), (int)Math.Round(this.Height * dpi), false);
        }

        /// <summary>
        /// REUSED THE EVENT HANDLERS
        /// REUSED THE EVENT HANDLERS
        /// REUSED THE EVENT HANDLERS
        /// </summary>
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            dragArea?.PressMin(0, 0);
        }

        private void Max_Click(object sender, RoutedEventArgs e)
        {
            dragArea?.PressMax(0, 0);
        }

        private Action? _closeAction;

        /// <summary>
        /// allows setting a close window logic when using CloseOnly option
        /// </summary>
        /// <param name="action"></param>
        public void SetCloseAction(Action action)
        {
            _closeAction = action;
        }

        private void Cls_Click(object sender, RoutedEventArgs e)
        {
            // A set close action fully replaces the native close; PressClose is not called in that
            // case.
            if (_closeAction is not null)
            {
                _closeAction();
                return;
            }
            dragArea?.PressClose(0, 0);
        }

        public ImageSource SourceIcon
        {
            get { return (ImageSource)GetValue(SourceIconProperty); }
            set { SetValue(SourceIconProperty, value); }
        }

        public CaptionButtonsType CaptionButtonsStyle
        {
            get { return (CaptionButtonsType)GetValue(CaptionButtonsStyleProperty); }
            set { SetValue(CaptionButtonsStyleProperty, value); }
        }

        private static void OnCaptionButtonsStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBarFull? titleBarFull = d as TitleBarFull;
            if (titleBarFull is not null)
            {
                titleBarFull.UpdateCaptionButtons();
            }
        }

        private bool _isMaximized;
        public bool IsMaximized
        {
            get
            {
                return _isMaximized;
            }
            set
            {
                _isMaximized = value;
                if (_isMaximized)
                {
                    MaxMax.Visibility = Visibility.Collapsed;
                    MaxMin.Visibility = Visibility.Visible;
                    // Only the visible button's image is reset, because the hover actions may have
                    // left the hover image on it. The path is resolved against the current
                    // directory under a CustomWindowLib folder.
                    Min2Img.Source = new BitmapImage(new Uri(Path.GetFullPath(nameof(CustomWindowLib) + "/" + Min2BtnSource)));
                }
                else
                {
                    MaxMin.Visibility = Visibility.Collapsed;
                    MaxMax.Visibility = Visibility.Visible;
                    MaxImg.Source = new BitmapImage(new Uri(Path.GetFullPath(nameof(CustomWindowLib) + "/" + MaxBtnSource)));
                }
            }
        }

        #region Utils

        // for adding buttons
        public RichTextBlock GetCaptionTitle()
        {
            return CaptionTitle;
        }

        #endregion

    }
}
