/*
 * Splits the flat, sorted screen list in AdvancedCollectionView into pages of
 * MediaGalleryPageModel holding up to 16 screens, and keeps those pages in step with the view.
 * Inserts and removals in the view are mapped to a page and slot (index / 16, index % 16) and
 * applied on the UI thread. Insertions spill the overflowing last screen onto the next page, and
 * removals pull each following page's first screen back. A view reset is treated as one moved
 * item, found by comparing the pages with the view and replayed as a remove followed by an insert.
 * Resizing passes the area to every page but lays out only the current one.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NeLo2API;
using PlanetKitAPI;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.ViewModels.ScreenShare;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;

namespace VoipLiteApp.ViewModels
{
    public class MediaGalleryViewModel : MediaContainerBase
    {
        private int _currentPage;
        /// <summary>
        /// Insert and remove keep every page except the last at 16 screens, which is what the index
        /// / 16 mapping relies on.
        /// </summary>
        private readonly ObservableCollection<MediaGalleryPageModel> _mediaGalleryPages = new();
        private Visibility _pipPagerVisibilty;
        private int _pipPagerCount;

        public Action<int, int, int> UpdateLayoutRowAndCol { get; set; }
        public Action RequestVideos { get; set; }

        public int CurrentPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value); }
        }

        public int PipPagerCount
        {
            get { return _pipPagerCount; }
            set { SetProperty(ref _pipPagerCount, value); }
        }

        public Visibility PipPagerVisibilty
        {
            get { return _pipPagerVisibilty; }
            set { SetProperty(ref _pipPagerVisibilty, value); }
        }

        public ObservableCollection<MediaGalleryPageModel> MediaGalleryPages => _mediaGalleryPages;

        public MediaGalleryViewModel(int pageIndex)
        {
            PipPagerVisibilty = Visibility.Collapsed;
            AdvancedCollectionView.VectorChanged -= OnAdvancedCollectionVectorChanged;
            AdvancedCollectionView.VectorChanged += OnAdvancedCollectionVectorChanged;
            MediaGalleryPages.CollectionChanged -= OnMediaGalleryPagesChanged;
            MediaGalleryPages.CollectionChanged += OnMediaGalleryPagesChanged;
        }

        private void OnAdvancedCollectionVectorChanged(object sender, IVectorChangedEventArgs e)
        {
            // Exceptions from the reconciliation are logged and not passed back to the view's
            // change notification.
            try
            {
                if(e.CollectionChange == CollectionChange.ItemInserted)
                {
                    OnAdvancedCollectionInsertItem((int)e.Index);
                    RequestVideos?.Invoke();
                }
                else if(e.CollectionChange == CollectionChange.ItemRemoved)
                {
                    OnAdvancedCollectionRemoveItem((int)e.Index);
                    RequestVideos?.Invoke();
                }
                else if(e.CollectionChange == CollectionChange.Reset)
                {
                    OnAdvancedCollectionReset();
                    RequestVideos?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"Sorting video exception in gallery view: {ex}", ENeloErrorCode.ERR);
            }
        }

        private void OnMediaGalleryPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The pager is shown only when there is a second page; its page count is set through a
            // queued dispatcher call.
            PipPagerVisibilty = MediaGalleryPages.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            dispatcherQueue.TryEnqueue(() => {
                PipPagerCount = MediaGalleryPages.Count;
            });
        }

        private void InsertItem(int pageIndex, int screenIndex, IVideoScreen item)
        {
            // An index equal to the page count starts a new page. Only slot 0 is accepted there;
            // any other slot is logged and handed to the reset reconciliation instead.
            if (pageIndex == _mediaGalleryPages.Count) // new page
            {
                if (screenIndex > 0)
                {
                    Logger.Write(LogLevel.ERROR, "Invalid insert new screen to page, new page index: " +
                                                           pageIndex + ", screen index: " + screenIndex, ENeloErrorCode.ERR);
                    OnAdvancedCollectionReset();
                    return;
                }
                // The new page takes this container's current area and layout callback, and its
                // page index is its position in MediaGalleryPages.
                var newPage = new MediaGalleryPageModel(MediaGalleryPages.Count)
                {
                    VoipWidth = Width,
                    VoipHeight = Height,
                    UpdateLayoutRowAndCol = UpdateLayoutRowAndCol
                };
                newPage.ScreenCollection.Add(item);
                MediaGalleryPages.Add(newPage);
            }
            else
            {
                MediaGalleryPages[pageIndex].ScreenCollection.Insert(screenIndex, item);
                // Overflow cascades: the 17th screen goes to slot 0 of the next page through a
                // recursive call, which may overflow that page in turn or create a new one.
                if (MediaGalleryPages[pageIndex].ScreenCollection.Count > 16)
                {
                    var removedItem = MediaGalleryPages[pageIndex].ScreenCollection.Last();
                    MediaGalleryPages[pageIndex].ScreenCollection.RemoveAt(MediaGalleryPages[pageIndex].ScreenCollection.Count - 1);
                    InsertItem(pageIndex + 1, 0, removedItem);
                }
            }
        }

        private void RemoveItem(int pageIndex, int screenIndex)
        {
            if (pageIndex >= _mediaGalleryPages.Count)
            {
                Logger.Write(LogLevel.ERROR, "Invalid remove screen, page index: " +
                                                       pageIndex + ", screen index: " + screenIndex, ENeloErrorCode.ERR);
                OnAdvancedCollectionReset();
                return;
            }
            // Removing from the last page needs no shifting, and a page emptied this way is
            // dropped.
            if(pageIndex == MediaGalleryPages.Count - 1)
            {
                if(screenIndex > MediaGalleryPages[^1].ScreenCollection.Count - 1)
                {
                    Logger.Write(LogLevel.ERROR, "Invalid remove screen, page index: " +
                                                           pageIndex + ", screen index: " + screenIndex, ENeloErrorCode.ERR);
                    OnAdvancedCollectionReset();
                    return;
                }
                MediaGalleryPages[^1].ScreenCollection.RemoveAt(screenIndex);
                if (MediaGalleryPages[^1].ScreenCollection.Count == 0)
                {
                    MediaGalleryPages.RemoveAt(pageIndex);
                }
            }
            else
            {
                MediaGalleryPages[pageIndex].ScreenCollection.RemoveAt(screenIndex);
                // Each following page hands its first screen to the page before it. With pages of
                // 16, 16 and 3 screens, removing from page 0 moves one screen from page 1 to page
                // 0 and one from page 2 to page 1, leaving 16, 16 and 2.
                for (var i = pageIndex; i < _mediaGalleryPages.Count - 1; ++i)
                {
                    var firstScreen = MediaGalleryPages[i + 1].ScreenCollection[0];
                    MediaGalleryPages[i].ScreenCollection.Add(firstScreen);
                    MediaGalleryPages[i+1].ScreenCollection.RemoveAt(0);
                }
                if (MediaGalleryPages[^1].ScreenCollection.Count == 0)
                {
                    MediaGalleryPages.RemoveAt(MediaGalleryPages.Count - 1);
                }
            }
        }

        private void OnAdvancedCollectionInsertItem(int index)
        {
            dispatcherQueue.RunOnUIThread(() => {
                if (AdvancedCollectionView[index] is IVideoScreen videoScreen)
                {
                    // For example, flat index 37 maps to page 2, slot 5.
                    int pageIndex = index / 16;
                    int screenIndex = index % 16;
                    InsertItem(pageIndex, screenIndex, videoScreen);
                }
            });
        }

        private void OnAdvancedCollectionRemoveItem(int index)
        {
            dispatcherQueue.RunOnUIThread(() => {
                int pageIndex = index / 16;
                int screenIndex = index % 16;
                RemoveItem(pageIndex, screenIndex);
            });
        }

        private void DetectMovedItem(out IVideoScreen itemMoved, out int oldIdx, out int newIdx)
        {
            itemMoved = null;
            oldIdx = -1;
            newIdx = -1;
            // Only positions present in both the view and the pages are compared, and the scan
            // stops at the first mismatch; with no mismatch all outputs stay null or -1.
            for (int i = 0; i < AdvancedCollectionView.Count; i++)
            {
                int pageIndex = i / 16;
                int screenIndex = i % 16;
                if (pageIndex < MediaGalleryPages.Count
                    && screenIndex < MediaGalleryPages[pageIndex].ScreenCollection.Count
                    && MediaGalleryPages[pageIndex].ScreenCollection[screenIndex] != (IVideoScreen)AdvancedCollectionView[i])
                {
                    // swap case
                    if (i + 1 < AdvancedCollectionView.Count && AdvancedCollectionView[i + 1] == MediaGalleryPages[pageIndex].ScreenCollection[screenIndex])
                    {
                        // Here the next view item is the one the page holds at this slot, so the
                        // view item at i was moved up from later. With pages A,B,C,D and view
                        // A,D,B,C, the mismatch at 1 picks D with newIdx 1, and the page search
                        // below gives oldIdx 3.
                        itemMoved = (IVideoScreen)AdvancedCollectionView[i];
                        newIdx = i;
                        break;
                    }
                    // Otherwise the page's item at this slot was moved later. With pages A,B,C,D
                    // and view A,C,D,B, B is picked with oldIdx 1, and IndexOf in the view gives
                    // newIdx 3.
                    itemMoved = MediaGalleryPages[pageIndex].ScreenCollection[screenIndex];
                    oldIdx = i;
                    break;
                }
            }
            
            if (itemMoved == null)
                return;
            
            if (newIdx == -1)
            {
                newIdx = AdvancedCollectionView.IndexOf(itemMoved);
                return;
            }

            for (int i = 0; i < MediaGalleryPages.Count; i++)
            {
                int idx = MediaGalleryPages[i].ScreenCollection.IndexOf(itemMoved);
                if (idx == -1)
                    continue;
                // Converts the page position back to a flat index, so page 1 slot 4 gives 20.
                oldIdx = i * 16 + idx;
                break;
            }
        }
        private void OnAdvancedCollectionReset()
        {
            dispatcherQueue.RunOnUIThread(() => {
                DetectMovedItem(out IVideoScreen itemMoved, out int oldIdx, out int newIdx);
                // Only a complete single move is replayed; anything else is just logged and the
                // pages stay as they are.
                if (itemMoved != null && oldIdx != -1 && newIdx != -1)
                {
                    int oldPageIndex = oldIdx / 16;
                    int oldScreenIndex = oldIdx % 16;
                    int newPageIndex = newIdx / 16;
                    int newScreenIndex = newIdx % 16;
                    Logger.Write(LogLevel.INFO, $"Move Item, userID: {itemMoved.UserId}, oldPageIndex: {oldPageIndex}, oldScreenIndex: {oldScreenIndex}, newPageIndex: {newPageIndex}, newScreenIndex: {newScreenIndex}", ENeloErrorCode.ERR);
                    // Removing first makes newIdx line up. In the A,C,D,B case, removing slot 1
                    // leaves A,C,D, and inserting at 3 then gives the view's order.
                    RemoveItem(oldPageIndex, oldScreenIndex);
                    InsertItem(newPageIndex, newScreenIndex, itemMoved);
                }
                else
                {
                    Logger.Write(LogLevel.INFO, $"No item move, oldIdx: {oldIdx}, newIdx: {newIdx}", ENeloErrorCode.ERR);
                }
            });
        }

        public override void ResizeVoipScreen(double width, double height)
        {
            // Every page gets the new area, but only the current page is laid out here; other
            // pages use it the next time their own collection changes.
            foreach (var p in MediaGalleryPages)
            {
                p.VoipWidth = width;
                p.VoipHeight = height;
            }
            Width = width;
            Height = height;
            if (MediaGalleryPages.Count > 0 && MediaGalleryPages.Count > CurrentPage && CurrentPage >= 0)
            {
                // The margin is applied only when there is more than one page.
                if (MediaGalleryPages.Count > 1)
                {
                    MediaGalleryPages[CurrentPage].ResizeVoipScreen(true);
                }
                else
                {
                    MediaGalleryPages[CurrentPage].ResizeVoipScreen(false);
                }
                // The page before the current one is hidden; on page 0 there is none, so nothing
                // is hidden.
                var lastPageIdx = CurrentPage - 1;
                if(lastPageIdx < 0 || lastPageIdx > MediaGalleryPages.Count)
                {
                    return;
                }
                MediaGalleryPages[lastPageIdx].Visibility = Visibility.Collapsed;
            }
        }
    }
}
