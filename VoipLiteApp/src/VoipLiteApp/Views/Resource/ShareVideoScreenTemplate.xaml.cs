/*
 * Keeps one whiteboard record per screen-share view model so that a whiteboard view can be added
 * to and removed from that model's grid. When a grid loads, its view model receives the attach,
 * detach and release callbacks and gets a record tied to that grid, and its view-loaded signal is
 * completed. Attach and detach each queue their work through the dispatcher service and check the
 * record's flag, so a repeated call does nothing. Release drops the record, after which attach and
 * detach find no record and return.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.UI.Xaml;

namespace VoipLiteApp.Views.Resource
{
    public sealed partial class ShareVideoScreenTemplate : global::Microsoft.UI.Xaml.ResourceDictionary
    {
        /// <summary>
        /// Per-view-model state: the host grid, the view last added to it, and whether that view is
        /// currently in the grid.
        /// </summary>
        private class ViewData
        {
            public Microsoft.UI.Xaml.Controls.Grid WBGrid { get; set; }
            public bool IsWhiteBoardAttached { get; set; }
            public Voip.Views.Sub.MediaScreen.WhiteBoardView WebViewAdded { get; set; }
        }

        /// <summary>
        /// Keyed by view model instance; entries are added when a grid loads and removed only by
        /// Release.
        /// </summary>
        private Dictionary<ViewModels.ScreenShare.ShareVideoScreenViewModel, ViewData> _viewData = new();

        public ShareVideoScreenTemplate()
        {
            InitializeComponent();
        }

        private void WhiteBoardGridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as Microsoft.UI.Xaml.Controls.Grid;
            Debug.Assert(grid is not null, "grid is null");

            // The cast throws if the grid's data context is not a ShareVideoScreenViewModel.
            var vm = (ViewModels.ScreenShare.ShareVideoScreenViewModel)grid.DataContext;
            vm.AttachWhiteBoard = AttachWhiteBoardView;
            vm.DetachWhiteBoard = DetachWhiteBoardView;
            vm.ViewModelReleased = Release;
            // Replace the entry with a fresh ViewData whose attach flag is false, tied to the
            // current grid, unless the entry already belongs to this grid.
            if (!_viewData.TryGetValue(vm, out var existing) || existing.WBGrid != grid)
                _viewData[vm] = new ViewData { WBGrid = grid };

            // The guard is needed because a grid can load more than once for the same view model,
            // and setting the result of an already completed source would throw.
            if (!vm.IsViewLoaded.Task.IsCompleted)
                vm.IsViewLoaded.SetResult(true);
        }

        private void Release(object sender)
        {
            _viewData.Remove((ViewModels.ScreenShare.ShareVideoScreenViewModel)sender);
        }

        private void AttachWhiteBoardView(object sender)
        {
            // If no dispatcher service is registered, nothing is queued and no view is attached.
            Services.IDispatcherQueue? service = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<Services.IDispatcherQueue>();
            service?.RunOnUIThread(() =>
            {
                // Allows at most two attempts: the first failure detaches every entry and retries,
                // and the second failure gives up.
                int tryCount = 1;
                while (true)
                {
                    try
                    {
                        // A view model with no record, such as one already released, ends the loop
                        // without attaching anything.
                        if (_viewData.TryGetValue((ViewModels.ScreenShare.ShareVideoScreenViewModel)sender, out var viewData))
                        {
                            if (viewData.WBGrid is null)
                                return;
                            if (viewData.IsWhiteBoardAttached)
                                return;
                            // The flag is set only after the add succeeds, so an exception from
                            // GetInstance or Add leaves the record marked unattached for the
                            // retry.
                            var view = Voip.Views.Sub.MediaScreen.WhiteBoardView.GetInstance();
                            viewData.WBGrid.Children.Add(view);
                            viewData.WebViewAdded = view;
                            viewData.IsWhiteBoardAttached = true;

                            VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.DEBUG, "AttachWhiteBoardView", NeLo2API.ENeloErrorCode.ErrCode_None);
                        }
                        break;
                    }
                    catch
                    {
                        VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.WARN, "AttachWhiteBoard failed", NeLo2API.ENeloErrorCode.ErrCode_None);
                        if (tryCount > 1)
                        {
                            break;
                        }
                        else
                        {
                            VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.DEBUG, "Try AttachWhiteBoard again", NeLo2API.ENeloErrorCode.ErrCode_None);
                            // Requests a detach for every tracked view model, not only the sender,
                            // before the second attempt.
                            foreach (var view in _viewData)
                            {
                                DetachWhiteBoardView(view.Key);
                            }
                            ++tryCount;
                        }
                    }
                }
            });
        }

        private void DetachWhiteBoardView(object sender)
        {
            CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<Services.IDispatcherQueue>().RunOnUIThread(() =>
            {
                if (_viewData.TryGetValue((ViewModels.ScreenShare.ShareVideoScreenViewModel)sender, out var viewData))
                {
                    if (viewData.WBGrid is null)
                        return;
                    if (!viewData.IsWhiteBoardAttached)
                        return;
                    Voip.Views.Sub.MediaScreen.WhiteBoardView view = viewData.WebViewAdded;
                    // The flag is cleared only when the view was found and removed from the grid;
                    // otherwise the record stays marked attached.
                    if (viewData.WBGrid.Children.Remove(view))
                    {
                        viewData.IsWhiteBoardAttached = false;

                        VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.DEBUG, "DetachWhiteBoardView", NeLo2API.ENeloErrorCode.ErrCode_None);
                    }
                }
            });
        }
    }
}
