/*
 * A WinUI button that is skipped by Tab navigation and shows a hand pointer once it has loaded.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace CustomWindowLib;

public class CButton : Button
{
    public CButton()
    {
        IsTabStop = false;
        Loaded += CButton_Loaded;
    }

    public void ChangeCursor(InputCursor cursor)
    {
        // ProtectedCursor is protected, so this method lets outside code change the pointer.
        ProtectedCursor = cursor;
    }

    private void CButton_Loaded(object sender, RoutedEventArgs e)
    {
        ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Hand));
    }
}
