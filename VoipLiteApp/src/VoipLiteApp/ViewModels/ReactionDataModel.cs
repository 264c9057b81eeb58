/*
 * Holds the view-model items for the reaction picker. EmojiImage wraps a sticker that is sent as a
 * one-shot emoticon, and StickerImage wraps a sticker that toggles on and off. On a click, each
 * builds a ReactionData for the local user, stores it through ParticipantDataMgr, then sends two
 * VoipViewMessages: one that updates the local view (ReceiveVoipReaction) and one that sends the
 * reaction out (SendVoipReaction). StickerImage also writes its choice into the ReactionCache on
 * the shared VoipInfo, so a StickerImage built later for the same sticker starts out selected.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Models.Sticker;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using static VoipLiteApp.Services.WindowManager;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.ViewModels
{
    public class EmojiImage : ObservableObject
    {
        #region View Command

        /// <summary>
        /// Both services are resolved from the default Ioc container when the instance is created,
        /// so the container must be configured before any EmojiImage is built.
        /// </summary>
        private readonly VoipLiteUtilities.Models.VoipInfo _voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteUtilities.Models.VoipInfo>();
        private readonly ParticipantDataMgr _participantDataMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<ParticipantDataMgr>();
        

        /// <summary>
        /// Emoticons do not toggle. ReactionData is always created switched on and the outgoing
        /// message always carries IsOn = true, so every click sends the reaction again. The
        /// reaction is stored first, then the local view is updated, then the outgoing message is
        /// sent.
        /// </summary>
        public void OnEmoticonClicked()
        {
            Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.DEBUG,
                $"Clicked emoji: title={_sticker.Title}, " +
                $"id={_sticker.GetStickerId(StickerPackageType.Unknown_Package)}, " +
                $"pkgId={_sticker.GetPkgId(StickerPackageType.Unknown_Package)}, " +
                $"pkgVersion={_sticker.GetPkgVersion(StickerPackageType.Unknown_Package)}",
                NeLo2API.ENeloErrorCode.ErrCode_None);

            // update voip reaction
            ReactionData data = new(ReactionType.Emoticon, ImagePath, true);
            // The reaction is recorded under the local user's id and the current voip type, with
            // the sticker passed next to the image path.
            _participantDataMgr.UpdateReactionData(_voipInfo.UserId, _participantDataMgr.GetVoipType(), data, _sticker);

            // update voip ui view
            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.ReceiveVoipReaction,
                UserId = _voipInfo.UserId,
                ObjectMessage = data
            });

            // send voip message
            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.SendVoipReaction,
                Message = "emoticon",
                ObjectMessage = _sticker,
                UserIdList = null,
                IsOn = true
            });
        }
        #endregion

        /// <summary>
        /// Returns the sticker given to the constructor; it cannot change afterwards.
        /// </summary>
        public Models.Sticker.Sticker GetEmoji()
        {
            return _sticker;
        }

        #region Data Binding

        /// <summary>
        /// SetProperty raises change notification, so a bound image refreshes when the path
        /// changes.
        /// </summary>
        public string ImagePath { get => _imagePath; set => SetProperty(ref _imagePath, value); }
        #endregion

        #region private fields
        private readonly Models.Sticker.Sticker _sticker;
        private string _imagePath;

        #endregion

        public EmojiImage(string path, Models.Sticker.Sticker sticker)
        {
            ImagePath = path;
            _sticker = sticker;
        }
    }

    public class StickerImage : ObservableObject
    {
        #region View Command
        private readonly VoipLiteUtilities.Models.VoipInfo _voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteUtilities.Models.VoipInfo>();
        private readonly ParticipantDataMgr _participantDataMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<ParticipantDataMgr>();

        /// <summary>
        /// The action this sticker stands for; GetDisplayName maps each value to a localized label.
        /// </summary>
        public enum EAction
        {
            RaiseHand = 0,
            Yes = 1,
            No = 2,
            Ok = 3
        }
        public EAction Action { get; set; }
        /// <summary>
        /// A click toggles this sticker. The new IsSelected value goes into the cache, into
        /// ReactionData and into IsOn, so a second click on the same sticker switches the reaction
        /// off.
        /// </summary>
        public void OnStickerClicked()
        {
            Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.DEBUG,
                $"Clicked sticker: displayName={DisplayName}, " +
                $"id={_sticker.GetStickerId(StickerPackageType.Unknown_Package)}, " +
                $"pkgId={_sticker.GetPkgId(StickerPackageType.Unknown_Package)}, " +
                $"pkgVersion={_sticker.GetPkgVersion(StickerPackageType.Unknown_Package)}",
                NeLo2API.ENeloErrorCode.ErrCode_None);

            // The flag is flipped first so that the cache, the stored reaction and both messages
            // all use the new state.
            IsSelected = !IsSelected;

            if (IsSelected)
            {
                // The id, package id and package version are cached together; the constructor
                // compares all three to restore the selection.
                _voipInfo.ReactionCache.SelectedSticker = new VoipLiteUtilities.Models.ReactionCache.StickerCacheInfo
                {
                    Id = _sticker.GetStickerId(StickerPackageType.Unknown_Package),
                    PkgId = _sticker.GetPkgId(StickerPackageType.Unknown_Package),
                    PkgVer = _sticker.GetPkgVersion(StickerPackageType.Unknown_Package)
                };
            }
            else
            {
                // On deselect the cached sticker is reset to its default value, so no new
                // StickerImage matches it.
                _voipInfo.ReactionCache.SelectedSticker = default;
            }

            // update voip reaction
            ReactionData data = new(ReactionType.Sticker, ImagePath, IsSelected);
            _participantDataMgr.UpdateReactionData(_voipInfo.UserId, _participantDataMgr.GetVoipType(), data, _sticker);

            // update voip ui view
            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.ReceiveVoipReaction,
                UserId = _voipInfo.UserId,
                ObjectMessage = data
            });

            // send voip message
            MessageManager.Send(new VoipViewMessage
            {
                Type = VoipViewMessage.MessageType.SendVoipReaction,
                Message = "sticker",
                ObjectMessage = _sticker,
                UserIdList = null,
                IsOn = IsSelected
            });
        }

        /// <summary>
        /// Looks up a localized label by resource key for each of the four actions; any other value
        /// gives an empty string.
        /// </summary>
        public static string GetDisplayName(EAction action)
        {
            string stDisplayName;
            switch (action)
            {
                case EAction.RaiseHand:
                    stDisplayName = ResourceManager.GetValueByUid("lab_voip_stickers_raisehand");
                    break;
                case EAction.Yes:
                    stDisplayName = ResourceManager.GetValueByUid("com_yes");
                    break;
                case EAction.No:
                    stDisplayName = ResourceManager.GetValueByUid("com_no");
                    break;
                case EAction.Ok:
                    stDisplayName = ResourceManager.GetValueByUid("com_confirm");
                    break;
                default:
                    stDisplayName = "";
                    break;
            }
            return stDisplayName;
        }

        #endregion

        public Models.Sticker.Sticker GetSticker()
        {
            return _sticker;
        }

        #region Data Binding
        public string ImagePath { get => _imagePath; set => SetProperty(ref _imagePath, value); }
        public string DisplayName { get => _displayName; set => SetProperty(ref _displayName, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        #endregion

        #region private fields
        private readonly Models.Sticker.Sticker _sticker;
        private string _imagePath;
        private string _displayName;
        private bool _isSelected;

        #endregion

        /// <summary>
        /// Fields are set before the cache check runs, so the comparison uses this instance's
        /// sticker.
        /// </summary>
        public StickerImage(string path, Models.Sticker.Sticker sticker, string displayName, EAction action)
        {
            _sticker = sticker;
            ImagePath = path;
            DisplayName = displayName;
            Action = action;

            // The sticker counts as selected only when id, package id and package version all
            // match the cached selection.
            if (_sticker.GetStickerId(StickerPackageType.Unknown_Package) == _voipInfo.ReactionCache.SelectedSticker.Id &&
                _sticker.GetPkgId(StickerPackageType.Unknown_Package) == _voipInfo.ReactionCache.SelectedSticker.PkgId &&
                _sticker.GetPkgVersion(StickerPackageType.Unknown_Package) == _voipInfo.ReactionCache.SelectedSticker.PkgVer)
            {
                // The backing field is written directly, so no change notification is raised
                // during construction.
                _isSelected = true;
            }
        }
    }
}
