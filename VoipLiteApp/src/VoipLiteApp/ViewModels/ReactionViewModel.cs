/*
 * Builds the emoji and reaction-sticker lists for the reaction window and switches the window
 * between its emoticon and sticker layouts. At construction, every sticker in every emoji category
 * for the current channel joins the emoji list once per sticker id. Entries matching the
 * _stickersToAdd table also become reaction stickers, and each match removes its table entry;
 * whatever remains is logged as missing. Sticker selection is kept exclusive through each
 * sticker's PropertyChanged. The chosen tab is stored in VoipInfo.ReactionCache so that
 * WindowContentLoaded can restore it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VoipLiteApp.Models.Sticker;
using VoipLiteApp.Services;
using VoipLiteUtilities.Models;
using VoipLiteUtilities;
using NeLo2API;

using ColorCode.Common;

namespace VoipLiteApp.ViewModels
{
    public class ReactionViewModel : ObservableObject
    {
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly StickerManager _stickerManager = Ioc.Default.GetService<StickerManager>();

        private List<StickerCategory> _emojiCategories = new();

        /// <summary>
        /// Maps each reaction action to a triple of sticker id, package id and package version, all
        /// three of which must match. Entries are removed as they are found, so after InitData the
        /// table holds only actions with no matching sticker.
        /// </summary>
        private readonly Dictionary<StickerImage.EAction, Tuple<string, string, string>> _stickersToAdd = new()
        {
            { StickerImage.EAction.RaiseHand, new Tuple<string, string, string>("100253", "1.2", "3")},
            { StickerImage.EAction.Yes, new Tuple<string, string, string>("100133", "1.2", "3")},
            { StickerImage.EAction.No, new Tuple<string, string, string>("1001AD", "1.2", "3")},
            { StickerImage.EAction.Ok, new Tuple<string, string, string>("100255", "1.2", "3")},
        };

        public ObservableCollection<EmojiImage> EmojiImageCollection { get; set; } = new();
        public ObservableCollection<StickerImage> StickerImageCollection { get; set; } = new();

        private const double _wndWidth = 365f;
        private const double _emoticonsWndHeight = 380f;
        private const double _stickersWndHeight = 205f;

        public Action<bool> SetWindowResizableAction { get; set; }
        public Action<double, double> SetWindowSizeAction { get; set; }

        private int _selectedType;
        public int SelectedType
        {
            get => _selectedType;
            set => SetProperty(ref _selectedType, value);
        }

        public ReactionViewModel()
        {
            InitData();
        }

        private void InitData()
        {
            _emojiCategories = _stickerManager.GetAllStickerCategory(_voipInfo.ChannelNo, StickerPackageType.Emoji_Package);
            foreach (StickerCategory stickerCategory in _emojiCategories)
            {
                // The index is passed on because the photo path is looked up by a sticker's
                // position within its category.
                for (int n = 0; n < stickerCategory.Stickers.Count; n++)
                {
                    AddEmojiList(stickerCategory, n);
                    AddStickerList(stickerCategory, n);
                }
            }

            SortStickerList();

            // A non-empty table means at least one reaction action found no matching sticker in
            // any category.
            if (_stickersToAdd.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var action in _stickersToAdd.Keys)
                {
                    _ = sb.Append(action + " ");
                }

                LogUtil.Logger.Write(LogUtil.LogLevel.WARN, $"Reaction stickers are missing: {sb}", ENeloErrorCode.NELO_ERROR_FILE_UPLOAD_NO_SSID);
            }
        }

        private void AddEmojiList(StickerCategory cat, int idx)
        {
            // Deduplicates by sticker id across categories, so the first occurrence wins. The scan
            // is linear over the existing list for each sticker.
            if (IsExistEmoji(cat.Stickers[idx].GetStickerId(StickerPackageType.Unknown_Package)))
            {
                return;
            }

            string image = _stickerManager.GetStickerPhotoPath(cat.GetPkgId(StickerPackageType.Unknown_Package),
                idx, cat.PackageType, cat.GetPkgVersion(StickerPackageType.Unknown_Package), false);

            EmojiImage emojiImg = new EmojiImage(image, cat.Stickers[idx]);
            EmojiImageCollection.Add(emojiImg);
        }

        private bool IsExistEmoji(string stickerId)
        {
            foreach (var emo in EmojiImageCollection)
            {
                if (emo.GetEmoji() != null && emo.GetEmoji().GetStickerId(StickerPackageType.Unknown_Package) == stickerId)
                {
                    return true;
                }
            }
            return false;
        }

        private void AddStickerList(StickerCategory cat, int idx)
        {
            // The entry is removed from the dictionary while its keys are being enumerated. The
            // return that follows right away ends the loop before enumeration could continue.
            foreach (StickerImage.EAction action in _stickersToAdd.Keys)
            {
                if (cat.Stickers[idx].GetStickerId(StickerPackageType.Unknown_Package) == _stickersToAdd[action].Item1 &&
                    cat.Stickers[idx].GetPkgId(StickerPackageType.Unknown_Package) == _stickersToAdd[action].Item2 &&
                    cat.Stickers[idx].GetPkgVersion(StickerPackageType.Unknown_Package) == _stickersToAdd[action].Item3)
                {
                    if (IsExistSticker(cat.Stickers[idx].GetStickerId(StickerPackageType.Unknown_Package)))
                    {
                        return;
                    }

                    string image = _stickerManager.GetStickerPhotoPath(cat.GetPkgId(StickerPackageType.Unknown_Package),
                        idx, cat.PackageType, cat.GetPkgVersion(StickerPackageType.Unknown_Package), false);

                    StickerImage stkImg = new StickerImage(image, cat.Stickers[idx], StickerImage.GetDisplayName(action), action);
                    StickerImageCollection.Add(stkImg);
                    stkImg.PropertyChanged += StickerImage_PropertyChanged;

                    // Remove from the list after categorizing it
                    _stickersToAdd.Remove(action);
                    return;
                }
            }
        }

        private bool IsExistSticker(string stickerId)
        {
            foreach (var sti in StickerImageCollection)
            {
                if (sti.GetSticker() != null && sti.GetSticker().GetStickerId(StickerPackageType.Unknown_Package) == stickerId)
                {
                    return true;
                }
            }
            return false;
        }

        private void SortStickerList()
        {
            // Orders reaction stickers by the integer value of their action. Being a stable sort,
            // equal values keep their insertion order.
            StickerImageCollection.SortStable(delegate (StickerImage img1, StickerImage img2)
            {
                return (int)img1.Action - (int)img2.Action;
            });
        }

        private void StickerImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            StickerImage stickerImg = sender as StickerImage;
            if (stickerImg != null)
            {
                // Only a sticker becoming selected triggers the loop. Deselecting the others
                // raises IsSelected false, which this check ignores, so the handler does not
                // cascade.
                if (e.PropertyName == nameof(StickerImage.IsSelected) && stickerImg.IsSelected)
                {
                    foreach (StickerImage stickerImageItem in StickerImageCollection)
                    {
                        if (stickerImageItem != stickerImg)
                        {
                            stickerImageItem.IsSelected = false;
                        }
                    }
                }
            }
        }

        public void WindowContentLoaded()
        {
            // A stored value of 1 restores the sticker tab; any other value opens emoticons.
            if (_voipInfo.ReactionCache.SeletedType == 1)
            {
                StickersClicked();
            }
            else
            {
                EmoticonsClicked();
            }
        }

        public void EmoticonsClicked()
        {
            // The emoticon layout is resizable at 365 by 380.
            SelectedType = 0;
            SetWindowResizableAction?.Invoke(true);
            SetWindowSizeAction?.Invoke(_wndWidth, _emoticonsWndHeight);
            _voipInfo.ReactionCache.SeletedType = SelectedType;
        }

        public void StickersClicked()
        {
            // The sticker layout is sized to 365 by 205 first, and only then made non-resizable.
            SelectedType = 1;
            SetWindowSizeAction?.Invoke(_wndWidth, _stickersWndHeight);
            SetWindowResizableAction?.Invoke(false);
            _voipInfo.ReactionCache.SeletedType = SelectedType;
        }

        /// <summary>
        /// Clears only the emoji data; the sticker list and its handlers are left as they are.
        /// </summary>
        public void Release()
        {
            _emojiCategories.Clear();
            EmojiImageCollection.Clear();
        }
    }
}
