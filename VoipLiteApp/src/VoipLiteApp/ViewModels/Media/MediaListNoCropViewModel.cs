/*
 * Keeps a scrolling window of video screens over the sorted AdvancedCollectionView, showing at
 * most MaxShowedItems of them in ShowedScreenCollection, starting at _startItemIdx. Insert, remove
 * and reset events from the view are copied into _prevScreenCollection and applied to the window
 * on the UI thread. A reset is treated as a single moved item, found by comparing that copy with
 * the view. Resizing recomputes how many tiles fit and then grows or trims the window, while next,
 * previous and wheel input slide it by one item. After each change, UpdateNavigationButton
 * recomputes the three enable flags from the same start index and counts.
 */
using Microsoft.UI.Dispatching;
using System;
using System.Collections.ObjectModel;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation.Collections;

namespace VoipLiteApp.ViewModels.Media
{
    public class MediaListNoCropViewModel : MediaContainerBase
    {
        /// <summary>
        /// Copy of the view's order as last seen by the insert and remove handlers. On a reset the
        /// view already holds the new order, so this copy is what DetectMovedItem compares against
        /// and what FullFillItemToShowedList draws from.
        /// </summary>
        private readonly ObservableCollection<IVideoScreen> _prevScreenCollection = new ObservableCollection<IVideoScreen>();

        /// <summary>
        /// Index in the full list of the first shown screen, so the window covers _startItemIdx
        /// through _startItemIdx + ShowedScreenCollection.Count - 1.
        /// </summary>
        private int _startItemIdx = 0;
        private bool _enableNavigationButton;
        private bool _enableNextButton;
        private bool _enablePreviousButton;
        /// <summary>
        /// Delta of the last wheel event, kept so that scrolling needs two events in a row with the
        /// same sign.
        /// </summary>
        private int _previousDelta = 0;
        private ObservableCollection<IVideoScreen> _screenCollection = new ObservableCollection<IVideoScreen>();

        public ObservableCollection<IVideoScreen> ShowedScreenCollection
        {
            get => _screenCollection;
            set
            {
                SetProperty(ref _screenCollection, value);
            }
        }

        public bool EnableNavigationButton
        {
            get => _enableNavigationButton;
            set => SetProperty(ref _enableNavigationButton, value);
        }
        public bool EnableNextButton
        {
            get => _enableNextButton;
            set => SetProperty(ref _enableNextButton, value);
        }
        public bool EnablePreviousButton
        {
            get => _enablePreviousButton;
            set => SetProperty(ref _enablePreviousButton, value);
        }

        public Action RequestVideos { get; set; }
        public double Spacing { get; set; } = 1;
        public double WidthItem { get; set; }
        public double HeightItem { get; set; }
        /// <summary>
        /// Window capacity. The default of 4 is replaced only when a fixed HeightItem is set and
        /// ResizeItemWithItemHeight computes a different fit.
        /// </summary>
        public int MaxShowedItems { get; set; } = 4;

        public MediaListNoCropViewModel()
        {
            EnableNavigationButton = false;
            EnableNextButton = false;
            EnablePreviousButton = false;
            AdvancedCollectionView.VectorChanged += OnAdvancedCollectionVectorChanged;
        }

        public void ListViewSizeChanged(double width, double height)
        {
            Width = width;
            Height = height;
            ResizeVoipScreen(Width, Height);
        }
        /// <summary>
        /// Called only when HeightItem is non-zero, so the division below is never by zero. Every
        /// screen gets the full width and the fixed item height, and the capacity is the largest
        /// count whose heights plus gaps fit: Height 400, HeightItem 100 and Spacing 1 give 4, but
        /// 4*100 + 3*1 = 403 exceeds 400, so it drops to 3.
        /// </summary>
        private void ResizeItemWithItemHeight()
        {
            foreach (var screen in ScreenCollection)
            {
                screen.ReSize(Width, HeightItem);
            }

            var maxShowedItem = (int)(Height / HeightItem);
            if (maxShowedItem * HeightItem + (maxShowedItem - 1) * Spacing > Height)
            {
                maxShowedItem--;
            }

            // A larger capacity refills the window from the copy and a smaller one trims it from
            // the end; the buttons are recomputed only when the capacity actually changes.
            if (MaxShowedItems != maxShowedItem)
            {
                if(maxShowedItem > MaxShowedItems)
                {
                    MaxShowedItems = maxShowedItem;
                    FullFillItemToShowedList();
                }
                else
                {
                    MaxShowedItems = maxShowedItem;
                    CropItemToShowedList();
                }

                UpdateNavigationButton();
            }
        }

        /// <summary>
        /// A zero height returns early, so the previous sizes are kept.
        /// </summary>
        public override void ResizeVoipScreen(double width, double height)
        {
            if(height == 0)
            {
                return;
            }

            Width = width;
            Height = height;
            WidthItem = width;

            // With a fixed item height, sizing and capacity are left to ResizeItemWithItemHeight
            // instead of sharing out the height.
            if (HeightItem != 0)
            {
                ResizeItemWithItemHeight();
                return;
            }

            // Otherwise up to MaxShowedItems screens share the height, minus the gaps and one
            // extra pixel: Height 400, 4 screens and Spacing 1 give (400 - 3 - 1) / 4 = 99 each.
            var count = ScreenCollection.Count > MaxShowedItems ? MaxShowedItems : ScreenCollection.Count;
            foreach (var screen in ScreenCollection)
            {
                screen.ReSize(WidthItem, count > 0 ? ((Height - (Spacing * (count - 1))) - 1) / count : Height);
            }

            UpdateNavigationButton();
        }

        /// <summary>
        /// Slides the window forward by one, dropping the first shown screen and appending the item
        /// after the old last one.
        /// </summary>
        public void NextItemClicked()
        {
            if (ShowedScreenCollection.Count <= 0)
            {
                return;
            }

            // Does nothing when the window already ends at the last item.
            if (_startItemIdx + ShowedScreenCollection.Count >= AdvancedCollectionView.Count)
            {
                return;
            }

            ShowedScreenCollection.RemoveAt(0);
            // Count is already one less after RemoveAt, so start + Count + 1 is the index just
            // past the old window: start 2 with 3 shown adds index 2 + 2 + 1 = 5.
            ShowedScreenCollection.Add((IVideoScreen)AdvancedCollectionView[(_startItemIdx + ShowedScreenCollection.Count) + 1]);
            _startItemIdx++;

            UpdateNavigationButton();
        }

        /// <summary>
        /// Slides the window back by one, dropping the last shown screen and prepending the item
        /// before the current start; does nothing when the start is 0.
        /// </summary>
        public void PreviousItemClicked()
        {
            if (ShowedScreenCollection.Count <= 0)
            {
                return;
            }

            if (_startItemIdx - 1 < 0 || _startItemIdx - 1 >= AdvancedCollectionView.Count)
            {
                return;
            }

            ShowedScreenCollection.RemoveAt(ShowedScreenCollection.Count - 1);
            ShowedScreenCollection.Insert(0, (IVideoScreen)AdvancedCollectionView[_startItemIdx - 1]);
            _startItemIdx--;

            UpdateNavigationButton();
        }

        /// <summary>
        /// Positive deltas move back and negative ones move forward, but only when the previous
        /// event had the same sign and the matching button is enabled, so a single stray event
        /// never scrolls.
        /// </summary>
        public void PointerWheelChanged(int wheel)
        {
            if (wheel > 0 && _previousDelta > 0 && EnablePreviousButton)
            {
                PreviousItemClicked();
            }
            else if (wheel < 0 && _previousDelta < 0 && EnableNextButton)
            {
                NextItemClicked();
            }
            _previousDelta = wheel;
        }

        /// <summary>
        /// Trims from the end until the window fits MaxShowedItems.
        /// </summary>
        private void CropItemToShowedList()
        {
            while (ShowedScreenCollection.Count > MaxShowedItems)
            {
                ShowedScreenCollection.RemoveAt(ShowedScreenCollection.Count - 1);
            }
        }

        /// <summary>
        /// Fills the window up to MaxShowedItems by first appending copied items after the window.
        /// Once the end is reached, it prepends items before the start and moves the start back. It
        /// stops when neither side has items left.
        /// </summary>
        private void FullFillItemToShowedList()
        {
            while (ShowedScreenCollection.Count < MaxShowedItems)
            {
                if (_startItemIdx + ShowedScreenCollection.Count < _prevScreenCollection.Count)
                {
                    ShowedScreenCollection.Add(_prevScreenCollection[_startItemIdx + ShowedScreenCollection.Count]);
                }
                else if (_startItemIdx - 1 >= 0)
                {
                    ShowedScreenCollection.Insert(0, _prevScreenCollection[_startItemIdx - 1]);
                    _startItemIdx--;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Each change goes to its handler, then RequestVideos is raised; exceptions thrown
        /// synchronously here are logged instead of propagating.
        /// </summary>
        private void OnAdvancedCollectionVectorChanged(object sender, Windows.Foundation.Collections.IVectorChangedEventArgs e)
        {
            try
            {
                if (e.CollectionChange == CollectionChange.ItemInserted)
                {
                    OnAdvancedCollectionInsertItem((int)e.Index);
                    RequestVideos?.Invoke();
                }
                else if (e.CollectionChange == CollectionChange.ItemRemoved)
                {
                    OnAdvancedCollectionRemoveItem((int)e.Index);
                    RequestVideos?.Invoke();
                }
                else if (e.CollectionChange == CollectionChange.Reset)
                {
                    OnAdvancedCollectionReset();
                    RequestVideos?.Invoke();
                }

                UpdateNavigationButton();
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, $"Sorting video exception in list view: {ex}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
            }
        }

        /// <summary>
        /// Removes the item from the copy and from the window. An index before the start shifts the
        /// window's items down by one while _startItemIdx stays the same, so dropping the first
        /// shown screen keeps the window aligned. An index inside the window removes that screen,
        /// and the refill then tops the window up from the copy.
        /// </summary>
        private void OnAdvancedCollectionRemoveItem(int index)
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                if (_prevScreenCollection.Count > index)
                {
                    _prevScreenCollection.RemoveAt(index);
                }

                var idx = index - _startItemIdx;

                if (idx < 0 && ShowedScreenCollection.Count > 0)
                {
                    ShowedScreenCollection.RemoveAt(0);
                    Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] Remove Item at index: {0}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
                }
                else if (idx < ShowedScreenCollection.Count)
                {
                    ShowedScreenCollection.RemoveAt(idx);
                    Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] Remove Item at index: {idx}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
                }
                FullFillItemToShowedList();
            });
        }

        /// <summary>
        /// Inserts the view's new item into the copy at the same index, keeping both aligned. For
        /// an index before the window, the copy's item now at _startItemIdx is the one that was
        /// just before the window, so it is prepended. An index inside the window or right at its
        /// end is inserted in place, and the window is then trimmed back to capacity.
        /// </summary>
        private void OnAdvancedCollectionInsertItem(int index)
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                _prevScreenCollection.Insert(index, (IVideoScreen)AdvancedCollectionView[index]);

                var idx = index - _startItemIdx;
                if (idx < 0)
                {
                    var screen = _prevScreenCollection[_startItemIdx];
                    if (screen != null)
                    {
                        ShowedScreenCollection.Insert(0, screen);
                        Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] Add Item, userID: {screen.UserId}, from idx: {_startItemIdx}, to idx: {0}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
                    }
                }
                else if (idx <= ShowedScreenCollection.Count)
                {
                    var screen = _prevScreenCollection[index];
                    if (screen != null)
                    {
                        ShowedScreenCollection.Insert(idx, screen);
                        Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] Add Item, userID: {screen.UserId}, from idx: {index}, to idx: {idx}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
                    }
                }
                CropItemToShowedList();
            });
        }

        /// <summary>
        /// Finds one moved item from the first index where the copy and the view differ. If the
        /// view's next item equals the copy's item there, the view's item moved up from later;
        /// otherwise the copy's item moved down. Example: copy A B C D and view C A B D differ at 0
        /// and view[1] is A, so C moved from 2 to 0. Outputs stay null and -1 when there is no
        /// difference within the overlapping length.
        /// </summary>
        private void DetectMovedItem(out IVideoScreen itemMoved, out int oldIdx, out int newIdx)
        {
            itemMoved = null;
            oldIdx = -1;
            newIdx = -1;

            for (var i = 0; i < _prevScreenCollection.Count; i++)
            {
                if (i < AdvancedCollectionView.Count)
                {
                    if (_prevScreenCollection[i] != (IVideoScreen)AdvancedCollectionView[i])
                    {
                        if (i + 1 < AdvancedCollectionView.Count && AdvancedCollectionView[i + 1] == _prevScreenCollection[i])
                        {
                            itemMoved = (IVideoScreen)AdvancedCollectionView[i];
                            newIdx = i;
                            oldIdx = _prevScreenCollection.IndexOf(itemMoved);
                        }
                        else
                        {
                            itemMoved = _prevScreenCollection[i];
                            oldIdx = i;
                            newIdx = AdvancedCollectionView.IndexOf(itemMoved);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A reset becomes a remove at the old index followed by an insert at the new one, and the
        /// insert reads the item back from the view's new order. When no move is found, the window
        /// is left unchanged.
        /// </summary>
        private void OnAdvancedCollectionReset()
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                DetectMovedItem(out var itemMoved, out var oldIdx, out var newIdx);

                if (itemMoved == null || oldIdx == -1 || newIdx == -1)
                {
                    Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] No item move, oldIdx: {oldIdx}, newIdx: {newIdx}", NeLo2API.ENeloErrorCode.VOIP_TYPE);
                    return;
                }

                Logger.Write(LogLevel.DEBUG, $"[MediaListNoCropViewModel] Move Item, userID: {itemMoved.UserId}, oldIdx: {oldIdx}, newIdx: {newIdx}", NeLo2API.ENeloErrorCode.VOIP_TYPE);

                OnAdvancedCollectionRemoveItem(oldIdx);
                OnAdvancedCollectionInsertItem(newIdx);
            });
        }

        /// <summary>
        /// Navigation shows only when there are more items than capacity. Previous needs a start
        /// after 0, and next needs items past the window's end.
        /// </summary>
        private void UpdateNavigationButton()
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                EnableNavigationButton = MaxShowedItems < AdvancedCollectionView.Count ? true : false;
                EnablePreviousButton = _startItemIdx > 0 ? true : false;
                EnableNextButton = ShowedScreenCollection.Count > 0 && (_startItemIdx + ShowedScreenCollection.Count) < AdvancedCollectionView.Count ? true : false;
            });
        }
    }
}
