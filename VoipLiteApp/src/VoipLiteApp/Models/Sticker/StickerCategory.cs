/*
 * Holds one sticker or emoji package's metadata and its ordered sticker list, filled from a JSON
 * metadata object, and builds download URLs from the package id and numeric version. Parse reads
 * the shared fields (id, dates, version and the services bitmask) through ParseCommon, then the
 * package flags, then the stickers. Each sticker goes through AddSticker, which fills in a blank
 * package id, type and version from the category. EmojiCategory reads mapped sticker-package ids
 * instead and builds entries from an "order" array. IsReady becomes true once a sticker or order
 * array is parsed, which also stops NeedUpdate from being forced on. Inserts into and lookups in
 * Stickers take _stickersLock.
 */
using DBAPI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using static VoipLiteApp.Services.StickerManager;

namespace VoipLiteApp.Models.Sticker
{
    public class StickerCategory
    {
        // local
        private readonly object _stickersLock = new();
        public string BaseUrl { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
        public int MessageService { get; set; }
        public string LastUpdateDate { get; set; }
        public long ValidDays { get; set; }
        public bool Required { get; set; }
        public bool IsReady { get; set; }
        private bool _needUpdate;
        public bool NeedUpdate
        {
            // NeedUpdate always reads true while IsReady is false, whatever value was last set.
            get => _needUpdate || !IsReady;
            set => _needUpdate = value;
        }
        public int SortIndex { get; set; }
        public Dictionary<string, string> Names { get; set; } = new Dictionary<string, string>();
        public List<Sticker> Stickers { get; set; } = new List<Sticker>();


        /// <summary>
        /// PackageNameString is indexed by the integer value of StickerPackageType in GetBaseUrl,
        /// so its entry order must follow that enum.
        /// </summary>
        public static readonly string[] PackageTypeString = ["temp", "stickerPackages", "emojiPackages", "reactionPackages"];
        public static readonly string[] PackageNameString = ["", "stickers", "emojis", ""];

        public static readonly string[] HighDPIStickerExtOutString = ["", "@2x.png", "_k@2x.png", ""];
        public static readonly string[] HighDPIStickerExtInString = ["", "@2x.png", "_k@2x.png", ""];

        public StickerPackageType PackageType { get; set; } = StickerPackageType.Sticker_Package;

        /// <summary>
        /// The Mapped* fields answer package id and version queries for any type other than
        /// PackageType; EmojiCategory fills them from stickerPkgId and stickerPkgVersion.
        /// </summary>
        protected string MappedStickerPkgId;
        protected string MappedStickerPkgVersion;
        protected bool Animation;
        protected bool Sound;
        protected bool Popup;
        public bool Limit { get; protected set; }
        public DateTime EndDate { get; protected set; }
        public DateTime StartDate { get; protected set; }

        public StickerCategory(int sortIndex)
        {
            SortIndex = sortIndex;
        }

        /// <summary>
        /// Any exception, including a failed cast when a JSON value has an unexpected type, makes
        /// Parse return false; fields assigned before the failure keep their new values.
        /// </summary>
        public virtual bool Parse(JsonObject value)
        {
            try
            {
                ParseCommon(value);
                if (value.ContainsKey("isLimitedEdition"))
                    Limit = (bool)value["isLimitedEdition"];
                if (value.ContainsKey("validDays"))
                    ValidDays = (long)value["validDays"];
                // Each title entry is stored in Names under its key, and a repeated key overwrites
                // the earlier name.
                if (value.ContainsKey("title") && value["title"] is JsonObject titleObj)
                {
                    var keys = titleObj.Select(it => it.Key);
                    foreach (var key in keys)
                        AddName(key, titleObj[key].ToString());
                }
                if (value.ContainsKey("hasAnimation"))
                    Animation = (bool)value["hasAnimation"];
                if (value.ContainsKey("hasSound"))
                    Sound = (bool)value["hasSound"];
                if (value.ContainsKey("hasPopup"))
                    Popup = (bool)value["hasPopup"];
                // Stickers are parsed after the hasAnimation, hasSound and hasPopup flags are
                // read, so they take the flag values from this metadata.
                ParseStickers(value);
                return true;
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.WARN, $"StickerCategory Parse error: {e}");
                return false;
            }
        }

        protected void ParseCommon(JsonObject value)
        {
            if (value.ContainsKey("id"))
                Id = value["id"].ToString();
            if (value.ContainsKey("endDate"))
            {
                var endDateStr = value["endDate"].ToString();
                // An endDate shorter than 14 characters is ignored and leaves EndDate at its
                // current value, which for a new object is DateTime.MinValue and makes
                // GetValidDays return -1.
                if (endDateStr.Length >= 14)
                    EndDate = ParstLimitDate(endDateStr);
            }
            else
            {
                // Without an endDate, EndDate is set to one year from now.
                EndDate = DateTime.Now + new TimeSpan(365, 0, 0, 0, 0);
            }
            // Without a usable startDate, StartDate stays at its default, so the start never
            // blocks GetValidDays.
            if (value.ContainsKey("startDate"))
            {
                var startDateStr = value["startDate"].ToString();
                if (startDateStr.Length >= 14)
                    StartDate = ParstLimitDate(startDateStr);
            }
            if (value.ContainsKey("required"))
                Required = (bool)value["required"];
            if (value.ContainsKey("lastUpdateDate"))
                LastUpdateDate = value["lastUpdateDate"].ToString();
            if (value.ContainsKey("version"))
                Version = value["version"].ToString();
            ParseServices(value);
        }

        private void ParseServices(JsonObject value)
        {
            if (value.ContainsKey("services") && value["services"] is JsonArray array)
            {
                var count = array.Count;
                for (int i = 0; i < count; i++)
                {
                    if (array[i] is JsonObject service && service.ContainsKey("message"))
                    {
                        // A service entry that has a "message" key sets the normal-chat bit, before
                        // any other service bits are added.
                        MessageService |= (int)StickerMessageService.Message_Normal;
                        // A non-array or empty message value stops scanning the remaining service
                        // entries, though the normal-chat bit is already set.
                        if (service["message"] is not JsonArray msgValues) break;
                        if (msgValues == null || msgValues.Count == 0)
                            break;
                        UpdateMessageService(msgValues);
                    }
                }
            }
        }
        private void UpdateMessageService(JsonArray msgValues)
        {
            foreach (var item in msgValues)
            {
                if (item.ToString().ToLower() == "line")
                {
                    // Each bit is added only when it is not yet set, so += acts like a bitwise OR
                    // and a repeated "line" entry cannot carry into another bit. The matching
                    // ignores case.
                    if ((MessageService & (int)StickerMessageService.Message_Line) != (int)StickerMessageService.Message_Line)
                        MessageService += (int)StickerMessageService.Message_Line;
                }
                if (item.ToString().ToLower() == "worksat")
                {
                    if ((MessageService & (int)StickerMessageService.Message_WorksAt) != (int)StickerMessageService.Message_WorksAt)
                        MessageService += (int)StickerMessageService.Message_WorksAt;
                }
                if (item.ToString().ToLower() == "works")
                {
                    if((MessageService & (int)StickerMessageService.Message_Works) != (int)StickerMessageService.Message_Works)
                        MessageService += (int)StickerMessageService.Message_Works;
                }
            }
        }
        /// <summary>
        /// Entries that are not JSON objects are skipped. The array position i is used as the
        /// insert index.
        /// </summary>
        private void ParseStickers(JsonObject value)
        {
            if (value.ContainsKey("stickers") && value["stickers"] is JsonArray array)
            {
                var count = array.Count;
                for (int i = 0; i < count; i++)
                {
                    if (array[i] is JsonObject sticker)
                    {
                        // Every parsed entry is created as a Sticker_Package item, whatever this
                        // category's PackageType is.
                        var temp = new Sticker(Models.Sticker.StickerPackageType.Sticker_Package);
                        temp.Parse(array[i].AsObject());
                        temp.SetAnimation(Animation);
                        temp.SetSound(Sound);
                        temp.SetPopup(Popup);
                        AddSticker(temp, i);
                    }
                }
                // IsReady is set even for an empty stickers array, but not when the key is
                // missing.
                IsReady = true;
            }
        }

        /// <summary>
        /// Valid indexes run from 0 to Stickers.Count inclusive, so appending at the end is
        /// allowed. Any other index drops the sticker silently.
        /// </summary>
        protected void AddSticker(Sticker sticker, int index)
        {
            if (index < 0 || index > Stickers.Count)
                return;

            if (string.IsNullOrEmpty(sticker.GetPkgId(StickerPackageType.Unknown_Package)) && !string.IsNullOrEmpty(Id))
                sticker.SetPkgId(Id);
            if (sticker.PackageType == StickerPackageType.Unknown_Package && PackageType != StickerPackageType.Unknown_Package)
                sticker.PackageType = PackageType;
            if (string.IsNullOrEmpty(sticker.GetPkgVersion(StickerPackageType.Unknown_Package)) && !string.IsNullOrEmpty(Version))
                sticker.SetPkgVersion(Version);
            sticker.SetAnimation(Animation);
            sticker.SetSound(Sound);

            lock (_stickersLock)
                Stickers.Insert(index, sticker);
        }
        /// <summary>
        /// Only 0 to Count-1 is accepted; the count is checked before the lock is taken.
        /// </summary>
        public bool GetSticker(ref Sticker sticker, int index)
        {
            if (Stickers.Count == 0)
                return false;

            if (index < 0 || index > (Stickers.Count - 1))
                return false;

            lock (_stickersLock)
            {
                sticker = Stickers[index];
                return true;
            }
        }

        /// <summary>
        /// Returns the first sticker whose id matches. When none matches, the caller's reference is
        /// overwritten with null and the method returns false.
        /// </summary>
        public bool GetSticker(ref Sticker sticker, string id)
        {
            lock (_stickersLock)
            {
                sticker = Stickers.Find(it => it.GetStickerId() == id);
                return sticker != null;
            }
        }

        /// <summary>
        /// Returns -1 outside the start–end window; otherwise whole days remaining, truncated, so 2
        /// days and 23 hours left gives 2.
        /// </summary>
        public int GetValidDays()
        {
            var now = DateTime.Now;
            if (EndDate < now || StartDate > now)
                return -1;
            else
                return (EndDate - now).Days;
        }

        public void SetLimitDate(bool isLimit, DateTime startDate, DateTime endDate)
        {
            Limit = isLimit;
            StartDate = startDate;
            EndDate = endDate;
        }

        /// <summary>
        /// If the string does not match yyyyMMddHHmmss, the result stays DateTime.MinValue.
        /// Subtracting nine hours from it then throws ArgumentOutOfRangeException, which Parse
        /// catches and reports as false.
        /// </summary>
        protected DateTime ParstLimitDate(string dateStr)
        {
            DateTime date;
            DateTime.TryParseExact(dateStr, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            date -= new TimeSpan(0,9,0,0,0); // korea time switch to utc time

            return date;
        }

        /// <summary>
        /// Builds the base URL for the category's own package id and version, then appends the meta
        /// file name for PackageType. As a side effect, this overwrites BaseUrl.
        /// </summary>
        public string GetMetaUrl()
        {
            return GetBaseUrl(GetPkgId(), GetPkgVersion()) + GetMetaFile(PackageType);
        }
        /// <summary>
        /// The version is split into three path segments: for version "123456789" they are
        /// 123/123456/789 (divided by 1,000,000, divided by 1,000, and remainder of 1,000).
        /// long.Parse throws on a null or non-numeric version. The last folder is "PC" for sticker
        /// packages and "iPhone" for any other type unless a path is given.
        /// </summary>
        private string GetBaseUrl(string pkgId, string pkgVersion, StickerPackageType type = StickerPackageType.Unknown_Package, string path = "")
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;
            if(string.IsNullOrEmpty(path))
            {
                if (type == StickerPackageType.Sticker_Package)
                    path = "PC";
                else
                    path = "iPhone";
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("https://static.example/static/assets/");
            sb.Append(PackageNameString[(int)type] + "/");
            sb.Append((long.Parse(pkgVersion) / 1000000).ToString() + "/");
            sb.Append((long.Parse(pkgVersion) / 1000).ToString() + "/");
            sb.Append((long.Parse(pkgVersion) % 1000).ToString() + "/");
            sb.Append(pkgId+"/" + path + "/");

            // BaseUrl holds whichever URL was built last, which for an emoji entry can be the
            // mapped sticker package's URL.
            BaseUrl = sb.ToString();

            return BaseUrl;
        }

        /// <summary>
        /// Looks the sticker up by id and returns an empty string when it is not found. The URL is
        /// built from the sticker's own package id and version for the requested type. An animation
        /// folder is added when the sticker is animated, and the extension comes from
        /// GetStickerExt.
        /// </summary>
        private string GetStickerUrl(string id, StickerPackageType type, bool input = false)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            var sticker = new Sticker(type);
            if (GetSticker(ref sticker, id))
            {
                var exString = GetStickerExt(input, type);
                var animationPath = sticker.IsAnimation() ? GetAnimationPath() : "";
                return GetBaseUrl(sticker.GetPkgId(type), sticker.GetPkgVersion(type), type) + animationPath + sticker.GetStickerId(type) + exString;
            }

            return "";
        }

        /// <summary>
        /// The index must be below Stickers.Count. The sticker's id for the requested type is then
        /// resolved again through the id-based overload.
        /// </summary>
        public string GetStickerUrl(int index, StickerPackageType type, bool input = false)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            if (index < Stickers.Count)
            {
                var sticker = Stickers[index];
                return GetStickerUrl(sticker.GetStickerId(type), type, input);
            }

            return "";
        }

        /// <summary>
        /// A repeated id replaces the stored name.
        /// </summary>
        public void AddName(string id, string name)
        {
            Names[id] = name;
        }

        public string GetName(string id)
        {
            if (Names.TryGetValue(id, out var name))
                return name;
            else
                return "";
        }

        /// <summary>
        /// Unknown_Package means this category's own type. A type equal to PackageType returns Id,
        /// and any other type returns the mapped id; for example,
        /// EmojiCategory.GetPkgId(Sticker_Package) returns MappedStickerPkgId.
        /// </summary>
        public string GetPkgId(StickerPackageType type = StickerPackageType.Unknown_Package)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            if(type == PackageType)
                return Id;
            else
                return MappedStickerPkgId;
        }

        /// <summary>
        /// Uses the same type rule as GetPkgId: the own type writes Id, and any other type writes
        /// the mapped id.
        /// </summary>
        public void SetPkgId(string id, StickerPackageType type = StickerPackageType.Unknown_Package)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            if (type == PackageType)
                Id = id;
            else
                MappedStickerPkgId = id;
        }

        /// <summary>
        /// Uses the same type rule as GetPkgId, applied to Version and MappedStickerPkgVersion.
        /// </summary>
        public string GetPkgVersion(StickerPackageType type = StickerPackageType.Unknown_Package)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            if (type == PackageType)
                return Version;
            else
                return MappedStickerPkgVersion;
        }

        /// <summary>
        /// Uses the same type rule as SetPkgId, applied to the version fields.
        /// </summary>
        public void SetPkgVersion(string version, StickerPackageType type = StickerPackageType.Unknown_Package)
        {
            if(type == StickerPackageType.Unknown_Package)
                type = PackageType;

            if (type == PackageType)
                Version = version;
            else
                MappedStickerPkgVersion = version;
        }
    }

    public class EmojiCategory : StickerCategory
    {
        public EmojiCategory(int sortIndex) : base(sortIndex)
        {
            // Setting PackageType here makes AddSticker, URL building and the Get/Set methods
            // treat emoji as the category's own type and sticker package as the mapped type.
            PackageType = StickerPackageType.Emoji_Package;
        }

        public override bool Parse(JsonObject value)
        {
            try
            {
                ParseCommon(value);
                if (value.ContainsKey("stickerPkgId"))
                    MappedStickerPkgId = value["stickerPkgId"].ToString();
                if (value.ContainsKey("stickerPkgVersion"))
                    MappedStickerPkgVersion = value["stickerPkgVersion"].ToString();
                // Emojis are built after stickerPkgId and stickerPkgVersion are read, so they get
                // the mapped values from this metadata.
                ParseEmojis(value);

                // Keyword entries are stored in Names under their keys, replacing names with the
                // same key.
                if (value.ContainsKey("keywords") && value["keywords"] is JsonObject keywordsObj)
                {
                    var keys = keywordsObj.Select(it => it.Key);
                    foreach (var key in keys)
                        AddName(key, keywordsObj[key].ToString());
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.WARN, $"EmojiCategory Parse error: {e}");
                return false;
            }
        }

        /// <summary>
        /// Maps an emoji id to its sticker id inside the mapped sticker package.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _emojiStickerIdMap = new();
        private void ParseEmojis(JsonObject value)
        {
            if (value.ContainsKey("stickerIds") && value["stickerIds"] is JsonObject stickerIdsObj)
            {
                var keys = stickerIdsObj.Select(it => it.Key);
                foreach (var key in keys)
                    _emojiStickerIdMap[key] = stickerIdsObj[key].ToString();
            }
            // Each order entry becomes one 39×39 emoji at its array position. The entry keeps the
            // emoji id as its own id and also gets the mapped sticker id when stickerIds lists
            // one. IsReady is set whenever an order array exists.
            if (value.ContainsKey("order") && value["order"] is JsonArray array)
            {
                var count = array.Count;
                for (int i = 0; i < count; i++)
                {
                    var temp = new Sticker(StickerPackageType.Emoji_Package);

                    temp.SetPkgId(MappedStickerPkgId, StickerPackageType.Sticker_Package);
                    temp.SetPkgVersion(MappedStickerPkgVersion, StickerPackageType.Sticker_Package);
                    var emojiId = array[i].ToString();
                    temp.SetStickerId(emojiId, StickerPackageType.Unknown_Package);
                    temp.Title = GetName(emojiId);
                    temp.Height = 39;
                    temp.Width = 39;
                    if (_emojiStickerIdMap.ContainsKey(emojiId))
                        temp.SetStickerId(_emojiStickerIdMap[emojiId], StickerPackageType.Sticker_Package);

                    AddSticker(temp, i);
                }
                IsReady = true;
            }
        }
    }
}
