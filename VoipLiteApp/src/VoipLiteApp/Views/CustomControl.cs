/*
 * Provides WinUI controls and helpers for the app's views. CImage wraps a child Image named
 * CImageBase, which it creates on first Loaded, and copies its own Width, Height, Stretch and
 * Source onto that child. A Source containing image_%d_dpi is resolved to the folder that matches
 * the window's rasterization scale, falling back to the nearest image_N_dpi folder under Assets,
 * and is reloaded when XamlRoot reports a new scale. The button, toggle, check box, grid, icon and
 * picture subclasses set a hand cursor once loaded. Two template selectors pick templates by item
 * position, CustomFlipView drives its own previous and next buttons, and CustomGrid reports the
 * DPI as the scale times 96.
 */
using CommunityToolkit.WinUI.UI;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Views
{
    public class CImage : Grid
    {
        /// <summary>
        /// Declares its own Width, separate from FrameworkElement.Width, so setting it through
        /// CImage sizes only the inner image and not the grid. Before the image exists the value is
        /// only stored, and CImage_Loaded applies it.
        /// </summary>
        public double Width
        {
            get => _width;
            set
            {
                if (value != _width)
                {
                    _width = value;
                    UpdateImageWidth();
                }
            }
        }
        public double Height
        {
            get => _height;
            set
            {
                if (value != _height)
                {
                    _height = value;
                    UpdateImageHeight();
                }
            }
        }
        public Stretch Stretch
        {
            get => _stretch;
            set
            {
                if (value != _stretch)
                {
                    _stretch = value;
                    UpdateImageStretch();
                }
            }
        }
        /// <summary>
        /// Before the control is loaded XamlRoot is null, so UpdateImageSource does nothing and the
        /// path is first resolved in CImage_Loaded.
        /// </summary>
        public string Source
        {
            get => _source;
            set
            {
                if (value != _source)
                {
                    _source = value;
                    UpdateImageSource();
                }
            }
        }
        private double _width;
        private double _height;
        private Stretch _stretch;
        private string _source;
        /// <summary>
        /// Scale used for the last resolved source. It stays 0 until UpdateImageSource runs with a
        /// XamlRoot, so if the image was resolved only by CImage_Loaded, the first XamlRoot change
        /// reloads it.
        /// </summary>
        private double _preRasterizationScale;

        public CImage()
        {
            // base.Width and base.Height are NaN (auto) unless set, so the inner image starts
            // auto-sized; Stretch starts as Uniform.
            Width = base.Width;
            Height = base.Height;
            Stretch = Stretch.Uniform;
            Loaded += CImage_Loaded;
            Unloaded += CImage_Unloaded;
        }
        ~CImage()
        {
            // A finalizer runs on the GC's thread, where WinUI refuses the removal with an error
            // (wrong thread, or the native half already gone); an error let out of a finalizer
            // ends the process. The handlers are this object's own and go with it anyway.
            try
            {
                Loaded -= CImage_Loaded;
                Unloaded -= CImage_Unloaded;
            }
            catch (Exception)
            {
            }
        }
        private void CImage_Loaded(object sender, RoutedEventArgs e)
        {
            // The child image is reused if an earlier Loaded already created it, so repeated load
            // and unload cycles keep a single Image.
            if (XamlRoot != null)
            {
                var cimageBase = FrameworkElementExtensions.FindChild(this, "CImageBase", StringComparison.Ordinal) as Microsoft.UI.Xaml.Controls.Image;
                if (cimageBase == null)
                {
                    cimageBase = new Microsoft.UI.Xaml.Controls.Image()
                    {
                        Name = "CImageBase",
                    };
                    Children.Add(cimageBase);
                }
                cimageBase.Width = Width;
                cimageBase.Height = Height;
                cimageBase.Stretch = Stretch;
                cimageBase.Source = GetImageBaseOnScale(Source, XamlRoot.RasterizationScale);
                // Removing before adding keeps a single subscription when Loaded fires again for
                // the same XamlRoot.
                XamlRoot.Changed -= XamlRoot_Changed;
                XamlRoot.Changed += XamlRoot_Changed;
            }
        }
        private void CImage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (XamlRoot != null)
            {
                // Detaches so that an unloaded control no longer reloads its image on scale
                // changes.
                XamlRoot.Changed -= XamlRoot_Changed;
            }
        }
        private void XamlRoot_Changed(XamlRoot sender, XamlRootChangedEventArgs args)
        {
            // Changed also fires for size and visibility changes. Only a new scale on a templated
            // source needs a different file, because a plain path resolves to the same file at any
            // scale.
            if (XamlRoot != null
                && XamlRoot.RasterizationScale != _preRasterizationScale)
            {
                if (!Source.Contains("image_%d_dpi"))
                {
                    return;
                }
                UpdateImageSource();
            }
        }
        private void UpdateImageSource()
        {
            if (XamlRoot != null)
            {
                var cimageBase = FrameworkElementExtensions.FindChild(this, "CImageBase", StringComparison.Ordinal) as Microsoft.UI.Xaml.Controls.Image;
                if (cimageBase != null)
                {
                    cimageBase.Source = GetImageBaseOnScale(Source, XamlRoot.RasterizationScale);
                }
                // Recorded even when the child image does not exist yet, because XamlRoot_Changed
                // compares against this scale.
                _preRasterizationScale = XamlRoot.RasterizationScale;
            }
        }
        /// <summary>
        /// Like the other Update methods, this does nothing until CImage_Loaded has added
        /// CImageBase.
        /// </summary>
        private void UpdateImageWidth()
        {
            var cimageBase = FrameworkElementExtensions.FindChild(this, "CImageBase", StringComparison.Ordinal) as Microsoft.UI.Xaml.Controls.Image;
            if (cimageBase != null)
            {
                cimageBase.Width = Width;
            }
        }
        private void UpdateImageHeight()
        {
            var cimageBase = FrameworkElementExtensions.FindChild(this, "CImageBase", StringComparison.Ordinal) as Microsoft.UI.Xaml.Controls.Image;
            if (cimageBase != null)
            {
                cimageBase.Height = Height;
            }
        }
        private void UpdateImageStretch()
        {
            var cimageBase = FrameworkElementExtensions.FindChild(this, "CImageBase", StringComparison.Ordinal) as Microsoft.UI.Xaml.Controls.Image;
            if (cimageBase != null)
            {
                cimageBase.Stretch = Stretch;
            }
        }
        /// <summary>
        /// Resolves a path to a BitmapImage. If building the URI or image fails inside the try
        /// blocks, the error is logged and the empty BitmapImage created first is returned instead.
        /// </summary>
        private static BitmapImage GetImageBaseOnScale(string relativePath, double rasterizationScale)
        {
            BitmapImage source = new BitmapImage();
            // One leading slash or backslash is dropped, so Path.GetFullPath treats the rest as
            // relative to the current directory rather than the drive root.
            if (relativePath.StartsWith("/") || relativePath.StartsWith("\\"))
            {
                relativePath = relativePath.Substring(1);
            }
            if (!relativePath.Contains("image_%d_dpi"))
            {
                try
                {
                    source = new BitmapImage(new Uri(Path.GetFullPath(relativePath)));
                }
                catch (Exception ex)
                {
                    Logger.Write(LogUtil.LogLevel.ERROR, $"GetImageBaseOnScale path={relativePath} fail: {ex}");
                }
                return source;
            }
            // The DPI is truncated: scale 1.5 gives 144, so image_%d_dpi becomes image_144_dpi,
            // and scale 1.75 gives 168.
            int target_scale = (int)(96 * rasterizationScale);
            string path = relativePath.Replace("%d", target_scale.ToString());
            try
            {
                string baePath = Path.GetFullPath(path);
                // If the file is not in the folder for the exact DPI, the nearest image_N_dpi
                // folder is used. A result of 0 means none was found, and the exact path is kept.
                if (!File.Exists(baePath))
                {
                    var bestMatch = GetNearestAvailableDpi(target_scale);
                    if (bestMatch != 0)
                    {
                        baePath = Path.GetFullPath(relativePath.Replace("%d", bestMatch.ToString()));
                    }
                }
                source = new BitmapImage(new Uri(baePath));
            }
            catch (Exception ex)
            {
                Logger.Write(LogUtil.LogLevel.ERROR, $"GetImageBaseOnScale path={path} fail: {ex}");
            }
            return source;
        }

        /// <summary>
        /// Returns the DPI of the image_N_dpi folder under Assets that is closest to dpi, or 0 if
        /// Assets is missing or has no such folder. Only folder names are checked, not whether the
        /// requested file is inside.
        /// </summary>
        private static int GetNearestAvailableDpi(int dpi)
        {
            string assetsDirectory = Path.GetFullPath("Assets");
            if (!Directory.Exists(assetsDirectory))
            {
                return 0;
            }

            List<int> availableDpi = new List<int>();
            foreach (var directory in Directory.GetDirectories(assetsDirectory))
            {
                // Splitting on underscores must give exactly three parts with a numeric middle, so
                // image_144_dpi yields 144, while names like image_144_dpi_old are skipped.
                string[] name = Path.GetFileName(directory).Split("_", StringSplitOptions.RemoveEmptyEntries);
                if (name.Length == 3 && name[0] == "image" && name[2] == "dpi" && int.TryParse(name[1], out var dpiValue))
                {
                    availableDpi.Add(dpiValue);
                }
            }
            if (availableDpi.Count == 0)
            {
                return 0;
            }

            // Example: for 168 with folders 96, 144 and 192 the distances are 72, 24 and 24.
            // OrderBy keeps the enumeration order on ties, so whichever of 144 and 192
            // Directory.GetDirectories listed first wins.
            return availableDpi.OrderBy(v => Math.Abs(dpi - v)).First();
        }
    }

    public class CButton : Button
    {
        public CButton()
        {
            // Kept out of the keyboard tab order; the hand cursor is applied in the Loaded
            // handler.
            IsTabStop = false;
            Loaded += CButton_Loaded;
            PointerWheelChanged += CButton_PointerWheelChanged;
        }

        private void CButton_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
        {
            // Marking the wheel event handled stops it from reaching handlers on ancestor
            // elements.
            e.Handled = true;
        }

        /// <summary>
        /// ProtectedCursor is protected on UIElement; this public wrapper lets other code set the
        /// pointer cursor.
        /// </summary>
        public void ChangeCursor(InputCursor cursor) => ProtectedCursor = cursor;

        private void CButton_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    public class CToggleButton : ToggleButton
    {
        public CToggleButton()
        {
            IsTabStop = false;
            Loaded += CToggleButton_Loaded;
        }
        public void ChangeCursor(InputCursor cursor) => ProtectedCursor = cursor;

        private void CToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    public class CCheckBox : CheckBox
    {
        public CCheckBox()
        {
            Loaded += CCheckBox_Loaded;
        }
        public void ChangeCursor(InputCursor cursor) => ProtectedCursor = cursor;

        private void CCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    /// <summary>
    /// Gets the hand cursor through CursorGrid.ChangeCursor, which hands the change to the
    /// dispatcher service instead of setting it directly.
    /// </summary>
    public class CGrid : CursorGrid
    {
        public CGrid()
        {
            Loaded += CGrid_Loaded;
        }
        private void CGrid_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    public class CursorGrid : Grid
    {
        public CursorGrid()
        {
        }

        public void ChangeCursor(InputCursor cursor)
        {
            // The assignment is passed to RunOnUIThread on the IDispatcherQueue service. If Ioc
            // has no such service registered, the cursor is left unchanged.
            Ioc.Default.GetService<IDispatcherQueue>()?.RunOnUIThread(() => ProtectedCursor = cursor, DispatcherQueuePriority.Normal);
        }
    }

    public class CFontIcon : FontIcon
    {
        public CFontIcon()
        {
            Loaded += CFontIcon_Loaded;
            // Clears the cursor on unload; CFontIcon_Loaded sets the hand again on the next load.
            Unloaded += (s, e) => { ChangeCursor(null); };
        }

        public void ChangeCursor(InputCursor cursor) => ProtectedCursor = cursor;

        private void CFontIcon_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    public class CPersonPicture : PersonPicture
    {
        public CPersonPicture()
        {
            Loaded += CPersonPicture_Loaded;
        }

        public void ChangeCursor(InputCursor cursor) => ProtectedCursor = cursor;

        private void CPersonPicture_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
        }
    }

    public class ItemsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FirstItem { get; set; }
        public DataTemplate OtherItem { get; set; }

        /// <summary>
        /// The container at index 0 gets FirstItem; every other position gets OtherItem.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return ItemsControl.ItemsControlFromItemContainer(container).IndexFromContainer(container) == 0
                ? FirstItem
                : OtherItem;
        }
    }

    public class LastItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LastItem { get; set; }
        public DataTemplate OtherItem { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            // With three items only index 2 gets LastItem, because the index is compared with
            // Items.Count minus 1.
            return itemsControl.IndexFromContainer(container) == (itemsControl.Items.Count - 1)
                ? LastItem
                : OtherItem;
        }
    }
    public class CustomFlipView : FlipView
    {
        private Button _prev;
        private Button _next;

        /// <summary>
        /// Looks up the template's custom previous and next buttons, wires their clicks and hides
        /// them; OnItemsChanged shows them once there is more than one item. The template must
        /// supply both named buttons, since they are used without a null check.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SelectionChanged += (s, e) =>
            {
                UpdateNavigationButtonsState();
            };

            // Add event handlers to the custom navigation buttons
            _prev = GetTemplateChild("CustomPreviousButtonHorizontal") as Button;
            _next = GetTemplateChild("CustomNextButtonHorizontal") as Button;
            _prev.Click += OnBack;
            _prev.Visibility = Visibility.Collapsed;
            _next = GetTemplateChild("CustomNextButtonHorizontal") as Button;
            _next.Click += OnNext;
            _next.Visibility = Visibility.Collapsed;
        }

        protected override void OnItemsChanged(object e)
        {
            base.OnItemsChanged(e);

            // Items can change before the template is applied. The buttons are then unknown, so
            // visibility is left to OnApplyTemplate.
            if (_prev == null || _next == null) return;

            if (Items.Count > 1)
            {
                _prev.Visibility = Visibility.Visible;
                _next.Visibility = Visibility.Visible;
            }
            else
            {
                _prev.Visibility = Visibility.Collapsed;
                _next.Visibility = Visibility.Collapsed;
            }
            UpdateNavigationButtonsState();
        }
        /// <summary>
        /// Steps back one item; the SelectionChanged handler from OnApplyTemplate also refreshes
        /// the button state.
        /// </summary>
        private void OnBack(object sender, RoutedEventArgs e)
        {
            if (Items.Any())
            {
                // Custom logic for the "Back" button
                SelectedIndex--;

                UpdateNavigationButtonsState();
            }
        }
        private void OnNext(object sender, RoutedEventArgs e)
        {
            if (Items.Any())
            {
                // Custom logic for the "Next" button
                SelectedIndex++;

                UpdateNavigationButtonsState();
            }
        }
        /// <summary>
        /// Enablement follows SelectedIndex. With 3 items, index 0 disables previous and enables
        /// next, and index 2 does the reverse. With one item both are disabled, because 0 is below
        /// 1 and equals Count minus 1. With no items, index -1 disables both.
        /// </summary>
        private void UpdateNavigationButtonsState()
        {
            if (SelectedIndex < 1) _prev.IsEnabled = false;
            if (SelectedIndex == (Items.Count - 1)) _next.IsEnabled = false;

            if (Items.Count > 1 && SelectedIndex != (Items.Count - 1)) _next.IsEnabled = true;
            if (Items.Count > 1 && SelectedIndex > 0) _prev.IsEnabled = true;
        }
    }

    public class CustomGrid : Grid
    {
        /// <summary>
        /// Raised with the DPI, computed as the rasterization scale times 96.
        /// </summary>
        public event EventHandler<float> DpiChanged;
        private float _dpi;

        public CustomGrid()
        {
            this.Loaded += Grid_Loaded;
        }

        /// <summary>
        /// Returns 0 until the grid has loaded.
        /// </summary>
        public float GetDpi()
        {
            return _dpi;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Removed, then added, so that a reload keeps one handler.
            XamlRoot.Changed -= Xaml_Changed;
            XamlRoot.Changed += Xaml_Changed;

            // For example, scale 1.25 gives 120.
            _dpi = (float)XamlRoot.RasterizationScale * 96;
            DpiChanged?.Invoke(this, _dpi);
        }

        private void Xaml_Changed(XamlRoot sender, XamlRootChangedEventArgs args)
        {
            // Raised on every XamlRoot change, including size changes where the scale, and
            // therefore the DPI, stays the same.
            _dpi = (float)XamlRoot.RasterizationScale * 96;
            DpiChanged?.Invoke(this, _dpi);
        }
    }
}
