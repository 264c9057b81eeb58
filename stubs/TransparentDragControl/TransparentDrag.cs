// Stand-in for the TransparentDragControl native library (not rebuilt): the transparent caption
// strip that native code lays over a window to drag it and to press its caption buttons. Nothing is
// drawn and no input is captured here; these are the members the program calls.
namespace TransparentDragControl
{
    public class TransparentDrag
    {
        public void Attach(IntPtr hwnd, IntPtr callback, int x, int y, int width, int height)
        {
        }

        public void Dettach()
        {
        }

        public void Move(int x, int y, int width, int height, bool repaint)
        {
        }

        public void SetExclRect(int x, int y, int width, int height)
        {
        }

        public void PressMin(int x, int y)
        {
        }

        public void PressMax(int x, int y)
        {
        }

        public void PressClose(int x, int y)
        {
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
