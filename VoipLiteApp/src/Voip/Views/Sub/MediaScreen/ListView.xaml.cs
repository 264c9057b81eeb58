/*
 * A media list control that hands item clicks to an assignable callback and passes its new size
 * and mouse wheel deltas to ViewModel, which must be assigned before the control is sized or
 * scrolled.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.Diagnostics.CodeAnalysis;
using VoipLiteApp.ViewModels.Media;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace Voip.Views.Sub.MediaScreen;

public sealed partial class ListView
	: UserControl
{
	public ListView() => this.InitializeComponent();

	public VoipLiteApp.ViewModels.Media.MediaListNoCropViewModel ViewModel { get; set; }
	/// <summary>
	/// Optional handler; while it is null, item clicks are ignored.
	/// </summary>
	public Action<object, Microsoft.UI.Xaml.Controls.ItemClickEventArgs> ItemClick { get; set; }

	public void Release()
	{
		// Stops the compiled bindings from tracking changes in their bound sources.
		Bindings.StopTracking();
	}

	private void ListView_ItemClick(object sender, Microsoft.UI.Xaml.Controls.ItemClickEventArgs e)
	{
		this.ItemClick?.Invoke(sender, e);
	}

	private void ListVideoScreen_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
	{
		this.ViewModel.ListViewSizeChanged(e.NewSize.Width, e.NewSize.Height);
	}

	private void ListVideoScreen_PointerWheelChanged(object sender, PointerRoutedEventArgs e)
	{
		if (e == null || sender == null)
		{
			return;
		}

		// The pointer point is taken relative to the element that raised the event, and its raw
		// wheel delta goes to the view model unchanged.
		var point = e.GetCurrentPoint((UIElement)sender);
		var delta = point.Properties.MouseWheelDelta;
		this.ViewModel.PointerWheelChanged(delta);
	}
}
