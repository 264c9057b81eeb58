/*
 * Keeps the sticker and emoji catalogue for the signed-in user. Init loads the proxies and package
 * records stored for the user into a local metadata set, then fetches the server category list
 * into a separate staging set. Each server entry is compared with its local copy by last-update
 * value, and new or newer ones are marked for a detail fetch whose raw JSON is written back to the
 * store. A successful pass merges the staging set into the local one and saves the proxies;
 * success or not, sticker images are then queued for download. A shared DownloadInfoCache keeps
 * the same file-and-URL pair from being fetched twice at once.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using DBAPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VoipAppUtilities;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Sticker;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// Single owner of sticker metadata. Lookups, path building and downloads all read
    /// _localMetaData, so categories become visible only after LoadLocalCategory or a merge in
    /// OnUpgradeDone.
    /// </summary>
    public class StickerManager
    {
        /// <summary>
        /// Both services are resolved from the default container once, when the manager is
        /// constructed.
        /// </summary>
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
        /// <summary>
        /// Guards Init, Uninit and SaveProxies.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Root folder for sticker files. It is empty until SetDataPath runs, so paths built before
        /// that are relative.
        /// </summary>
        private string _dataPath = "";
        /// <summary>
        /// The catalogue used for every lookup, keyed by package id plus package type.
        /// </summary>
        private readonly StickerMetaData _localMetaData = new StickerMetaData();
        /// <summary>
        /// Staging set filled by one upgrade pass. It is merged into _localMetaData only when the
        /// pass succeeds.
        /// </summary>
        private readonly StickerMetaData _updateMetaData = new StickerMetaData();
        private readonly DownloadInfoCache _downloadInfoCache = new DownloadInfoCache();
        private bool _isInit = false;
        /// <summary>
        /// Set at the start of Upgrade and cleared at the end of OnUpgradeDone, so a second Upgrade
        /// call during a pass returns without doing anything.
        /// </summary>
        private bool _isUpgrading = false;

        public void Init()
        {
            lock (_lock)
            {
                if (_isInit == false)
                {
                    //先載入本地資訊，再檢查更新
                    LoadLocalCategory();

                    _isInit = true;

                    Logger.Write(LogLevel.INFO, $"StickerManager initialized");
                }
                // Runs on every Init call, not only the first, so calling Init again acts as a
                // refresh of the server catalogue.
                Upgrade();
            }
        }

        /// <summary>
        /// Empties both metadata sets and resets _isInit so the next Init reloads from the store.
        /// The download cache and _isUpgrading are left as they are.
        /// </summary>
        public void Uninit()
        {
            if (_isInit == false)
            {
                return;
            }

            lock (_lock)
            {
                _localMetaData.Clear();
                _updateMetaData.Clear();

                _isInit = false;
            }
        }

        /// <summary>
        /// Starts one upgrade pass. It clears the staging set and sends a GET for the category
        /// list. The success callback stages proxies and every package type, asks for details where
        /// needed, then calls OnUpgradeDone(true). A parse exception or an HTTP error calls
        /// OnUpgradeDone(false) instead.
        /// </summary>
        private void Upgrade()
        {
            if (_isUpgrading == true) { return; }
            _isUpgrading = true;
            _updateMetaData.Clear();

            //更新貼圖meta
            HttpHead httpHead = new HttpHead();
            if (!httpHead.TryCreateUri(MessageApi.StickerCategoryInfoAPIv7))
            {
                Logger.Write(LogLevel.ERROR, "Invalid uri StickerCategoryInfoAPIv7=" + MessageApi.StickerCategoryInfoAPIv7);
                return;
            }
            httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;
            Action<string> success = (result) =>
                {
                    Logger.Write(LogLevel.INFO, $"StickerCategoryInfoAPIv7 request success!");
                    try
                    {
                        // The body must be a JSON object. Anything else throws here and ends in
                        // the catch below with OnUpgradeDone(false).
                        var value = System.Text.Json.Nodes.JsonNode.Parse(result).AsObject();

                        UpdateProxiesMetaData(value);

                        // The loop starts at 1, which skips the value 0 of StickerPackageType, and
                        // stops before End_Package.
                        for (int i = 1; i < (int)StickerPackageType.End_Package; i++)
                        {
                            UpdateStickerCategoryMetaData(value, (StickerPackageType)i);
                        }

                        // Issues a detail request for each staged category whose NeedUpdate is
                        // set.
                        UpdateStickerCategory(_updateMetaData);

                        OnUpgradeDone(true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.ERROR, $"Parse result exception: {ex}");
                        OnUpgradeDone(false);
                    }
                };
            Action<HttpHead.RequestStatus, string> error = (status, result) =>
                {
                    Logger.Write(LogLevel.ERROR, $"StickerCategoryInfoAPIv7 request fail!");
                    OnUpgradeDone(false);
                };

            HttpRequest.SendApiRequestAsync(httpHead, new MessageApiHandler(success, error));
        }

        /// <summary>
        /// Reads the "proxies" array. Each element that is an object contributes one proxy per
        /// property, named by the key, with the value's string form. For example,
        /// [{"a":"x","b":"y"}] adds a→x and b→y. A missing or non-array "proxies" adds nothing, and
        /// non-object elements are skipped.
        /// </summary>
        private void UpdateProxiesMetaData(System.Text.Json.Nodes.JsonObject value)
        {
            //proxies
            if (value.ContainsKey("proxies") && value["proxies"] is System.Text.Json.Nodes.JsonArray)
            {
                foreach (var item in value["proxies"].AsArray())
                {
                    if (item is System.Text.Json.Nodes.JsonObject)
                    {
                        var proxyMap = item.AsObject();
                        foreach (var key in proxyMap.Select(it => it.Key))
                        {
                            _updateMetaData.AddProxy(key, proxyMap[key].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stages every object in the array stored under this type's name. Its array position
        /// becomes the sort index. An existing local copy is kept when the server's LastUpdateDate
        /// is not newer, with only its limits, dates and sort index refreshed. For example, server
        /// 150 against local 150 reuses local, while server 200 against local 150 stages the new
        /// category with NeedUpdate set. A non-numeric date makes long.Parse throw, which fails the
        /// whole pass in Upgrade.
        /// </summary>
        private void UpdateStickerCategoryMetaData(System.Text.Json.Nodes.JsonObject value, StickerPackageType type)
        {
            var typeString = StickerCategory.PackageTypeString[(int)type];
            if (value.ContainsKey(typeString) && value[typeString] is System.Text.Json.Nodes.JsonArray && value[typeString].AsArray().Count > 0)
            {
                var categories = value[typeString].AsArray();
                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] is System.Text.Json.Nodes.JsonObject)
                    {
                        var cat = CreateCategory(i, type);
                        cat.Parse(categories[i].AsObject());

                        // The package id together with the type forms the key, so one id can
                        // appear once per type.
                        var pkgId = cat.GetPkgId(StickerPackageType.Unknown_Package);
                        var pkgIdType = new KeyValuePair<string, StickerPackageType>(pkgId, type);

                        var localCat = _localMetaData.GetStickerCategory(pkgIdType);
                        if (localCat != null
                            && long.Parse(cat.LastUpdateDate) <= long.Parse(localCat.LastUpdateDate))
                        {
                            //同時用新資訊的開始,結束日期及重要性，覆蓋本地資訊，避免客戶端時間錯誤導致有不正常狀況
                            localCat.SetLimitDate(cat.Limit, cat.StartDate, cat.EndDate);
                            localCat.SortIndex = cat.SortIndex;
                            _updateMetaData.AddStickerCategory(pkgIdType, localCat);
                        }
                        else
                        {
                            cat.NeedUpdate = true;
                            _updateMetaData.AddStickerCategory(pkgIdType, cat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls the delegate at once when the category is current. Otherwise it defers the
        /// delegate to a successful detail fetch.
        /// </summary>
        private void UpdateStickerCategory(StickerCategory cat, Action<StickerCategory> updateDelegate)
        {
            if (cat == null) { return; }
            if (!cat.NeedUpdate)
            {
                updateDelegate?.Invoke(cat);
                return;
            }

            RequestStickerCategory(cat, updateDelegate);
        }

        private void UpdateStickerCategory(StickerMetaData metaData)
        {
            foreach (var cat in metaData.GetAllStickerCategory().Values)
            {
                if (cat.NeedUpdate)
                {
                    RequestStickerCategory(cat);
                }
            }
        }

        /// <summary>
        /// Fetches the category's own meta URL and re-parses the category from the response. On
        /// success it clears NeedUpdate, stores the category and raw response through
        /// StoreHelperAdapter, then calls the delegate. If Parse returns false, NeedUpdate stays
        /// set and the delegate is not called. No error handler is passed, so an HTTP failure only
        /// leaves the category as it was.
        /// </summary>
        private void RequestStickerCategory(StickerCategory cat, Action<StickerCategory> updateDelegate = null)
        {
            string url = cat.GetMetaUrl();
            HttpHead httpHead = new HttpHead();
            if (!httpHead.TryCreateUri(url))
            {
                Logger.Write(LogLevel.ERROR, "Invalid meta url=" + url);
                return;
            }
            httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;
            Action<string> success = (result) =>
                {
                    try
                    {
                        var value = System.Text.Json.Nodes.JsonNode.Parse(result).AsObject();
                        if (!cat.Parse(value))
                        {
                            Logger.Write(LogLevel.WARN, "UpdateStickerCategory fail, url=" + url);
                            return;
                        }
                        cat.NeedUpdate = false;

                        //save meta to DB
                        var adt = new StickerPackageDataAdt()
                        {
                            strPkgID = cat.GetPkgId(StickerPackageType.Unknown_Package),
                            strVersion = cat.GetPkgVersion(StickerPackageType.Unknown_Package),
                            iPkgType = (int)cat.PackageType,
                            iService = cat.MessageService,
                            strLastUpdate = cat.LastUpdateDate,
                            strDetails = result,
                            iSortIndex = cat.SortIndex
                        };
                        StoreHelperAdapter.SetStickerPackage(adt);

                        updateDelegate?.Invoke(cat);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.ERROR, $"RequestStickerCategory url={url}, parse result exception: {ex}");
                    }
                };
            HttpRequest.SendApiRequestAsync(httpHead, new MessageApiHandler(success,
                                                                            (Action<HttpHead.RequestStatus, string>)null));
        }

        /// <summary>
        /// Merges on success. On failure the local set is left untouched, but downloads are still
        /// queued for every local category. The flag is cleared last, so another Upgrade is refused
        /// until the download requests have been issued.
        /// </summary>
        private void OnUpgradeDone(bool isUpdateOK)
        {
            if (isUpdateOK)
            {
                _localMetaData.Update(_updateMetaData);

                //store proxies
                SaveProxies(_localMetaData.GetProxies());

                //清除更新資訊
                _updateMetaData.Clear();
            }

            //return all current sticker category
            foreach (var cat in _localMetaData.GetAllStickerCategory().Values)
            {
                if (cat != null)
                {
                    //爲了效能的考量，目前emoji不更新，所以下載貼圖就直接包含子圖一起下載
                    bool includeChild = false;
                    if (cat.PackageType == StickerPackageType.Emoji_Package)
                    {
                        includeChild = true;
                    }

                    // overwrite is false, so existing files are kept. For Sticker_Package,
                    // includeChild is false, and DownloadCategoryStickers then neither removes nor
                    // downloads anything.
                    DownloadCategoryStickers(cat, false, includeChild);
                }
            }

            _isUpgrading = false;
        }

        /// <summary>
        /// Rebuilds the local set from the store. If UserId does not parse as Int64, it returns
        /// before loading either proxies or packages. Proxies come from the "sticker_proxies" user
        /// meta written by SaveProxies.
        /// </summary>
        private void LoadLocalCategory()
        {
            //load proxies
            if (!Int64.TryParse(_voipInfo.UserId, out var userId))
            {
                Logger.Write(LogLevel.ERROR, "LoadLocalCategory failed: invalid userId=" + _voipInfo.UserId);
                return;
            }
            var json = StoreHelperAdapter.GetUserMeta(userId, "sticker_proxies");
            if (JsonUtil.TryParseJson<ProxiesInfo>(json, out var proxies))
            {
                foreach (var kvp in proxies.Proxies)
                {
                    _localMetaData.AddProxy(kvp.Key, kvp.Value);
                }
            }

            StoreHelperAdapter.GetStickerPackageList(out var result);

            foreach (var info in result)
            {
                //create category according to type
                StickerCategory cat = CreateCategory(info.iSortIndex, (StickerPackageType)info.iPkgType);
                cat.Id = info.strPkgID;
                cat.Version = info.strVersion;
                cat.MessageService = info.iService;

                if (!string.IsNullOrEmpty(info.strDetails))
                {
                    var jObj = System.Text.Json.Nodes.JsonNode.Parse(info.strDetails);
                    if (jObj is System.Text.Json.Nodes.JsonObject)
                    {
                        cat.Parse(jObj.AsObject());
                        // Assigned after Parse, so the stored value is the one later compared in
                        // UpdateStickerCategoryMetaData. It is only set when stored details parse
                        // to an object.
                        cat.LastUpdateDate = info.strLastUpdate;
                    }
                }

                var pkgIdType = new KeyValuePair<string, StickerPackageType>(cat.Id, cat.PackageType);
                _localMetaData.AddStickerCategory(pkgIdType, cat);
            }
        }

        /// <summary>
        /// Deletes every file in the type's folder whose name starts with "&lt;pkgId&gt;_",
        /// whatever the version. This matches the names made by GetStickerPhotoPath; for package 10
        /// it would remove 10_3_7 plus its extension.
        /// </summary>
        public void RemoveCategoryPhoto(StickerCategory cat)
        {
            DirectoryInfo dataDir = new DirectoryInfo(GetDataPath(cat.PackageType));
            if (!dataDir.Exists)
            {
                return;
            }

            string wildcard = cat.GetPkgId(StickerPackageType.Unknown_Package) + "_*.*";
            foreach (FileInfo fileInfo in dataDir.EnumerateFiles(wildcard))
            {
                if (fileInfo.Exists)
                {
                    AppUtilities.DeleteFile(fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// With includeChild set, it looks up the local copy of the category. If that copy is not
        /// ready, its details are fetched first and this method runs again with the same flags.
        /// Otherwise each sticker of cat is downloaded by index, using the local copy's version.
        /// </summary>
        public void DownloadCategoryStickers(StickerCategory cat, bool overwrite, bool includeChild)
        {
            if (overwrite)
            {
                RemoveCategoryPhoto(cat);
            }

            var catId = cat.GetPkgId(StickerPackageType.Unknown_Package);
            var type = cat.PackageType;
            if (includeChild)
            {
                var localCat = GetStickerCategory(catId, type);
                if (localCat != null && !localCat.IsReady)
                {
                    UpdateStickerCategory(localCat, (cat_) => { DownloadCategoryStickers(cat_, overwrite, includeChild); });
                }
                else
                {
                    for (int i = 0; i < cat.Stickers.Count; ++i)
                    {
                        // The version comes from the local copy. GetStickerPhotoPath returns an
                        // empty path when it does not match the category's version, and
                        // DownloadFile then reports an error.
                        DownloadStickerPhoto(catId, i, type, localCat?.GetPkgVersion(type), false);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an unknown category. The input flag selects which URL and which
        /// extension table are used for the image.
        /// </summary>
        private void DownloadStickerPhoto(string catId, int index, StickerPackageType type, string version, bool input, Action<string> onSuccess = null, Action onError = null)
        {
            var cat = GetStickerCategory(catId, type);
            if (cat == null) { return; }

            string url = cat.GetStickerUrl(index, type, input);
            string path = GetStickerPhotoPath(catId, index, type, version, input);

            DownloadFile(url, path, onSuccess, onError);
        }

        /// <summary>
        /// Saves url to path with a GET. Empty arguments call onError. The target folder is created
        /// first. Both callbacks release the cache entry after invoking the caller's callback.
        /// Exceptions are only logged.
        /// </summary>
        private void DownloadFile(string url, string path, Action<string> onSuccess = null, Action onError = null)
        {
            try
            {
                if (string.IsNullOrEmpty(url)
                    || string.IsNullOrEmpty(path))
                {
                    onError?.Invoke();
                    return;
                }
                string dirName = Path.GetDirectoryName(path);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                //避免重複下載，已經在下載中就略過
                if (!_downloadInfoCache.StartDownloadFile(path, url))
                {
                    return;
                }

                HttpHead httpHead = new HttpHead();
                if (!httpHead.TryCreateUri(url))
                {
                    Logger.Write(LogLevel.ERROR, "DownloadFile invalid url=" + url);
                    onError?.Invoke();
                    return;
                }
                httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;
                httpHead.SaveFilePath = path;
                Action<string> success = (savedPath) =>
                    {
                        onSuccess?.Invoke(savedPath);
                        // Released after onSuccess, so a request for the same pair made inside
                        // onSuccess is still treated as in progress and skipped.
                        _downloadInfoCache.OnFileDownloadDone(path, url);
                    };
                Action<HttpHead.RequestStatus, string> error = (status, result) =>
                    {
                        Logger.Write(LogLevel.WARN, $"DownloadFile failed!");
                        onError?.Invoke();
                        _downloadInfoCache.OnFileDownloadDone(path, url);
                    };
                HttpRequest.SendApiRequestAsync(httpHead, new DownloadHandler(success,
                                                                              error));
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, "DownloadFile Exception! " + ex.Message);
            }
        }

        /// <summary>
        /// Copies the map into ProxiesInfo and serialises it as {"proxies":{...}} under the user
        /// meta key that LoadLocalCategory reads. An unparsable UserId stores nothing.
        /// </summary>
        private void SaveProxies(Dictionary<string, string> proxyMap)
        {
            lock (_lock)
            {
                string key = "sticker_proxies";
                var info = new ProxiesInfo()
                {
                    Proxies = new Dictionary<string, string>(proxyMap)
                };
                var json = System.Text.Json.JsonSerializer.Serialize(info, new System.Text.Json.JsonSerializerOptions() { IncludeFields = true });
                if (!Int64.TryParse(_voipInfo.UserId, out var userId))
                {
                    Logger.Write(LogLevel.ERROR, "SaveProxies failed: invalid userId=" + _voipInfo.UserId);
                    return;
                }
                StoreHelperAdapter.SetUserMeta(userId, key, json);
            }
        }

        /// <summary>
        /// Only Sticker_Package and Emoji_Package yield an object. Every other type returns null.
        /// </summary>
        private StickerCategory CreateCategory(int sortIndex, StickerPackageType type)
        {
            switch (type)
            {
                case StickerPackageType.Sticker_Package:
                    return new StickerCategory(sortIndex);
                case StickerPackageType.Emoji_Package:
                    return new EmojiCategory(sortIndex);
                default:
                    return null;
            }
        }

        /// <summary>
        /// input selects the "in" extension table, otherwise the "out" table. type indexes the
        /// table directly, so it must be within the table's length.
        /// </summary>
        public static string GetStickerExt(bool input, StickerPackageType type)
        {
            return input ? StickerCategory.HighDPIStickerExtInString[(int)type] : StickerCategory.HighDPIStickerExtOutString[(int)type];
        }

        public static string GetAnimationPath()
        {
            return "animation@2x/";
        }

        /// <summary>
        /// Example: after SetDataPath("C:\\Data"), this returns "C:\\Data\\Sticker\\" followed by
        /// the type's name and a backslash. Separators are always backslashes.
        /// </summary>
        public string GetDataPath(StickerPackageType type)
        {
            return _dataPath + StickerCategory.PackageTypeString[(int)type] + "\\";
        }

        public void SetDataPath(string path)
        {
            try
            {
                // Assigned before the folder is created, so the root stays set even if
                // CreateDirectory throws.
                _dataPath = path + "\\Sticker\\";
                if (!Directory.Exists(_dataPath))
                {
                    Directory.CreateDirectory(_dataPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.ERROR, "Sticker SetDataPath exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Stickers of a known category with a matching version go under their own type's folder.
        /// Others go under the Unknown_Package folder. The name is pkgId_version_stickerId plus the
        /// "out" extension, with no effect suffix; for example 10_3_7 plus extension.
        /// </summary>
        public string GetStickerPhotoPath(Sticker sticker)
        {
            // Values at or past End_Package would index past the extension and type-name
            // tables.
            if (sticker.PackageType >= StickerPackageType.End_Package) { return ""; }

            StringBuilder innerPath = new StringBuilder();
            string ext = GetStickerExt(false, sticker.PackageType);
            StickerPackageType dataType = StickerPackageType.Unknown_Package;
            if (IsLocalSticker(sticker))
            {
                dataType = sticker.PackageType;
            }

            innerPath.Append(GetDataPath(dataType));
            innerPath.Append(sticker.GetPkgId(StickerPackageType.Unknown_Package) + "_");
            innerPath.Append(sticker.GetPkgVersion(StickerPackageType.Unknown_Package) + "_");
            innerPath.Append(sticker.GetStickerId(StickerPackageType.Unknown_Package));
            innerPath.Append(ext);

            return innerPath.ToString();
        }

        /// <summary>
        /// Returns "" for an empty id, a negative index, or a sticker not found at this exact
        /// version. Effect flags add a suffix in A, S, P order, so an animated sound sticker
        /// becomes 10_3_7_AS plus extension.
        /// </summary>
        public string GetStickerPhotoPath(string catId, int index, StickerPackageType type, string version, bool input = false)
        {
            if (String.IsNullOrEmpty(catId) || index < 0) { return ""; }

            Sticker sticker = new Sticker(type);
            if (GetCategorySticker(catId, index, type, version, ref sticker))
            {
                string ext = GetStickerExt(input, type);
                StringBuilder innerPath = new StringBuilder();

                innerPath.Append(GetDataPath(type));
                innerPath.Append(sticker.GetPkgId(type) + "_");
                innerPath.Append(sticker.GetPkgVersion(type) + "_");
                innerPath.Append(sticker.GetStickerId(type));
                //特殊貼圖，在檔名後面加上參數用以記錄特效資訊
                //ex. PkgId_Ver_StickerId_A*
                if (sticker.IsAnimation() || sticker.IsSound() || sticker.IsPopup())
                {
                    innerPath.Append("_");
                    innerPath.Append(sticker.IsAnimation() ? "A" : "");
                    innerPath.Append(sticker.IsSound() ? "S" : "");
                    innerPath.Append(sticker.IsPopup() ? "P" : "");
                }
                innerPath.Append(ext);

                return innerPath.ToString();
            }

            return "";
        }

        public static string GetMetaFile(StickerPackageType type)
        {
            return StickerMetaData.PackageMetaNameString[(int)type];
        }

        /// <summary>
        /// The key pairs id with type, so the same id under two types is two separate categories.
        /// </summary>
        public StickerCategory GetStickerCategory(string catId, StickerPackageType type)
        {
            var key = new KeyValuePair<string, StickerPackageType>(catId, type);
            return _localMetaData.GetStickerCategory(key);
        }

        /// <summary>
        /// The version must equal the category's version exactly under string equality, so null
        /// matches only a null version.
        /// </summary>
        public bool GetCategorySticker(string catId, int index, StickerPackageType type, string version, ref Sticker sticker)
        {
            var cat = GetStickerCategory(catId, type);

            bool ret = false;
            if (cat != null && version == cat.GetPkgVersion(type))
            {
                ret = cat.GetSticker(ref sticker, index);
            }
            return ret;
        }

        public bool GetCategorySticker(string catId, string stickerId, StickerPackageType type, string version, ref Sticker sticker)
        {
            var cat = GetStickerCategory(catId, type);

            bool ret = false;
            if (cat != null && version == cat.GetPkgVersion(type))
            {
                ret = cat.GetSticker(ref sticker, stickerId);
            }
            return ret;
        }

        /// <summary>
        /// True only when the category is known and its version equals the sticker's.
        /// </summary>
        public bool IsLocalSticker(Sticker sticker)
        {
            var cat = GetStickerCategory(sticker.GetPkgId(StickerPackageType.Unknown_Package), sticker.PackageType);
            if (cat != null && cat.GetPkgVersion(sticker.PackageType) == sticker.GetPkgVersion(StickerPackageType.Unknown_Package))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list for an unknown chat room. Otherwise it keeps categories of the
        /// requested type whose service the room supports and whose GetValidDays is not negative.
        /// They are sorted ascending by SortIndex, so indexes 2, 0, 1 come out as 0, 1, 2.
        /// </summary>
        public List<StickerCategory> GetAllStickerCategory(Int64 channelNo, StickerPackageType type)
        {
            List<StickerCategory> categories = new List<StickerCategory>();

            //顯示符合服務類型貼圖分類，並且還在有效期
            var chatroomInfo = _chatRoomMgr.GetChatRoomInfo(channelNo);
            if (chatroomInfo != null)
            {
                foreach (StickerCategory cat in _localMetaData.GetAllStickerCategory().Values)
                {
                    var serviceType = cat.MessageService;
                    // service <= 0 為全部service 1:一般聊天室 ; 2:live 聊天室 ;
                    if (chatroomInfo.IsSupportService(serviceType) && cat.PackageType == type && cat.GetValidDays() >= 0)
                    {
                        categories.Add(cat);
                    }
                }
                categories.Sort(static (cat1, cat2) => (cat1.SortIndex - cat2.SortIndex));
            }
            return categories;
        }

        /// <summary>
        /// JSON shape for the stored proxies: {"proxies":{name:value}}.
        /// </summary>
        public struct ProxiesInfo
        {
            [System.Text.Json.Serialization.JsonPropertyName("proxies")]
            public Dictionary<string, string> Proxies { get; set; }
        }
    }

    /// <summary>
    /// Set of (file, url) pairs currently being fetched, guarded by its own lock.
    /// </summary>
    public class DownloadInfoCache
    {
        readonly object _lock = new object();
        readonly List<Tuple<string, string>> _downloadingInfos = new List<Tuple<string, string>>();

        /// <summary>
        /// Returns true only when the pair was not already registered and no non-empty file exists.
        /// A zero-length file is deleted first so it gets fetched again. An existing non-empty file
        /// unregisters the pair just added and returns false. Empty arguments return false without
        /// registering.
        /// </summary>
        public bool StartDownloadFile(string file, string url)
        {
            if (string.IsNullOrEmpty(file)
                || string.IsNullOrEmpty(url))
            {
                return false;
            }

            bool ret = false;
            lock (_lock)
            {
                // Matching needs both parts, so one file path requested from two different URLs
                // registers twice.
                if (!_downloadingInfos.Exists(x => (x.Item1 == file && x.Item2 == url)))
                {
                    // 這個檔案沒在下載中
                    ret = true;
                    _downloadingInfos.Add(new Tuple<string, string>(file, url));
                }
            }

            if (ret)
            {
                //如果檔案已存在,也略過
                FileInfo fileInfo = new FileInfo(file);
                if (fileInfo.Exists)
                {
                    if (fileInfo.Length > 0)
                    {
                        OnFileDownloadDone(file, url);
                        return false;
                    }
                    else
                    {
                        //檔案size=0，幫忙刪掉
                        AppUtilities.DeleteFile(fileInfo.FullName);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes the first entry matching both file and url. It does nothing if there is no match
        /// or either argument is empty.
        /// </summary>
        public void OnFileDownloadDone(string file, string url)
        {
            if (string.IsNullOrEmpty(file)
                || string.IsNullOrEmpty(url))
            {
                return;
            }

            //清除下載中資訊
            lock (_lock)
            {
                var info = _downloadingInfos.Find(x => (x.Item1 == file && x.Item2 == url));
                if (info != null)
                {
                    _downloadingInfos.Remove(info);
                }
            }
        }
    }
}
