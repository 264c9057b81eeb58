// Small working replacement for the TransparentDragControl native library, written from its callers
// (CustomWindowLib's TitleBarFull and the program's windows): the caption strip laid over a window's top, by
// which the window is dragged, and that presses the window's caption buttons. The strip is the
// window's caption area through the Windows App SDK's non-client regions
// (InputNonClientPointerSource), less the rectangles the owner hands back through SetExclRect, which
// stay clickable (passthrough). Left out: the native transparent strip window and its own painting
// (Windows drags by caption regions itself), and the press position, which no caller sets.
using System.Runtime.InteropServices;
using Microsoft.UI;
using Microsoft.UI.Input;
using Windows.Graphics;

namespace TransparentDragControl
{
    public class TransparentDrag
    {
        /// <summary>The owner's callback, TitleBarFull's CallBk; it answers through SetExclRect.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool OwnerCallback(int cmd, int val);

        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_CLOSE = 0xF060;
        private const int SC_RESTORE = 0xF120;

        private IntPtr _hwnd;
        private OwnerCallback _callback;
        private RectInt32 _strip;
        private readonly List<RectInt32> _excluded = new();
        private bool _shown = true;

        public void Attach(IntPtr hwnd, IntPtr callback, int x, int y, int width, int height)
        {
            _hwnd = hwnd;
            _callback = callback == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer<OwnerCallback>(callback);
            Move(x, y, width, height, true);
        }

        public void Dettach()
        {
            _hwnd = IntPtr.Zero;
            _callback = null;
            _excluded.Clear();
        }

        public void Move(int x, int y, int width, int height, bool repaint)
        {
            _strip = new RectInt32(x, y, width, height);
            LayOut();
        }

        /// <summary>One rectangle the strip leaves to the window: left, top, right, bottom in physical pixels.</summary>
        public void SetExclRect(int x, int y, int width, int height)
        {
            _excluded.Add(new RectInt32(x, y, width - x, height - y));
        }

        public void PressMin(int x, int y) => SendCommand(SC_MINIMIZE);

        public void PressMax(int x, int y) => SendCommand(IsZoomed(_hwnd) ? SC_RESTORE : SC_MAXIMIZE);

        public void PressClose(int x, int y) => SendCommand(SC_CLOSE);

        public void Show()
        {
            _shown = true;
            LayOut();
        }

        public void Hide()
        {
            _shown = false;
            LayOut();
        }

        /// <summary>Asks the owner for its rectangles again and gives the window its caption and passthrough regions.</summary>
        private void LayOut()
        {
            if (_hwnd == IntPtr.Zero)
                return;
            _excluded.Clear();
            _callback?.Invoke(0, 0);
            var regions = InputNonClientPointerSource.GetForWindowId(Win32Interop.GetWindowIdFromWindow(_hwnd));
            regions.SetRegionRects(NonClientRegionKind.Caption, _shown ? new[] { _strip } : Array.Empty<RectInt32>());
            regions.SetRegionRects(NonClientRegionKind.Passthrough, _shown ? _excluded.ToArray() : Array.Empty<RectInt32>());
        }

        private void SendCommand(int command)
        {
            if (_hwnd != IntPtr.Zero)
                PostMessage(_hwnd, WM_SYSCOMMAND, command, IntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool IsZoomed(IntPtr hwnd);
    }
}
