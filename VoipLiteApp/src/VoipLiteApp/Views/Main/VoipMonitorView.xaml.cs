/*
 * Monitoring window with a light theme, a dark title bar and fixed size; it takes its view model
 * from the shared ViewModelManager and initializes it on construction. The title bar's close
 * action hides the window and then closes it, and the Closed handler detaches the custom drag
 * area. Clear stops binding tracking, removes the view model from the manager's cache, releases it
 * and drops the reference.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CustomWindowLib;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TransparentDragControl;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using WinUIEx;

namespace VoipLiteApp.Views.Main;

public sealed partial class VoipMonitorView : WindowBase
{
    private readonly ViewModelManager _vmManager = Ioc.Default.GetService<ViewModelManager>();

    internal VoipMonitorViewModel ViewModel;

    // Custom Drag Area
    private readonly TransparentDrag _dragArea = new ();

    public VoipMonitorView() 
        : base(ElementTheme.Light)
    {
        this.InitializeComponent();

        Title = ResourceManager.GetValueByUid("v2_ss_status_pu_title");

        TitleBar.Initialize(this as WindowEx, _dragArea, ElementTheme.Dark);
        TitleBar.SetCloseAction(() => {
            this.Hide();
            Close();
        });

        Closed += VoipMonitorView_Closed;

        // GetViewModel may return null, which is why Init is null-conditional and SetIsSingleCall
        // checks first.
        ViewModel = _vmManager.GetViewModel<VoipMonitorViewModel>();
        ViewModel?.Init();

        // Resize 비활성화
        CustomWindow.IsResizable = false;
        // 창 크기를 최대화하는 버튼 비활성화
        CustomWindow.IsMaximizable = false;
        // 최소화 하는 버튼 비활성화
        CustomWindow.IsMinimizable = false;
    }

    public void SetIsSingleCall(bool isSingleCall)
    {
        if (ViewModel != null )
        {
            ViewModel.IsSingleCall = isSingleCall;
        }
    }

    private void VoipMonitorView_Closed(object sender, WindowEventArgs args)
    {
        _dragArea.Dettach();
    }

    public void Clear() 
    {
        // Bindings stop tracking before the view model is released, so they no longer react to its
        // changes.
        Bindings.StopTracking();
        _vmManager.UnCacheViewModel(ViewModel);
        ViewModel?.Release();
        ViewModel = null;
    }

    private void Tab_PointerReleased(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        var tab = sender as Grid;
        if (tab is null)
        {
            return;
        }

        // The clicked Grid's Name is passed through as the tab identifier.
        ViewModel.OnTabClicked(tab.Name);
    }

    private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.OnClickHelp();
    }
}
