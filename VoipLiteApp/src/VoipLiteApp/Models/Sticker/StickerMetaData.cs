/*
 * Stores proxy strings by name and sticker categories keyed by a (string, StickerPackageType)
 * pair, with both maps guarded by one lock. Update copies both maps from another instance. Before
 * that copy, it removes the stored package of each current category whose key is absent from the
 * new data. GetProxies and GetAllStickerCategory return the internal dictionary object itself
 * rather than a copy.
 */
using DBAPI;
using NeLo2API;
using System.Collections.Generic;
using VoipLiteApp.Models.Sticker;
using VoipLiteUtilities.LogUtil;


namespace VoipLiteApp.Models.Sticker
{

    public class StickerMetaData
    {
        /// <summary>
        /// Four entries, matching the four-slot layout of StickerCategory's per-type string arrays.
        /// </summary>
        public static readonly string[] PackageMetaNameString = ["", "productInfo.meta", "meta.json", ""];

        public void Clear()
        {
            lock (_scopedLock)
            {
                _stickerProxies.Clear();
                _stickerCategroies.Clear();
            }
        }

        public string GetProxy(string name)
        {
            lock (_scopedLock)
            {
                if (_stickerProxies.TryGetValue(name, out var proxy))
                    return proxy;
                return "";
            }
        }

        public void AddProxy(string name, string proxy)
        {
            lock (_scopedLock)
            {
                // Empty or null names and proxies are ignored rather than stored.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(proxy))
                    _stickerProxies[name] = proxy;
            }
        }

        public Dictionary<string, string> GetProxies()
        {
            lock (_scopedLock)
                return _stickerProxies;
        }

        /// <summary>
        /// Copying keeps later changes to the caller's dictionary out of this instance.
        /// </summary>
        public void SetProxies(Dictionary<string, string> proxies)
        {
            lock (_scopedLock)
                _stickerProxies = new Dictionary<string, string>(proxies);
        }

        public StickerCategory GetStickerCategory(KeyValuePair<string, StickerPackageType> catPair)
        {
            lock (_scopedLock)
            {
                if (_stickerCategroies.TryGetValue(catPair, out var category))
                    return category;
            }
            return null;
        }

        public void AddStickerCategory(KeyValuePair<string, StickerPackageType> catPair, StickerCategory category)
        {
            if (category != null)
            {
                lock (_scopedLock)
                {
                    _stickerCategroies[catPair] = category;
                }
            }
        }

        public Dictionary<KeyValuePair<string, StickerPackageType>, StickerCategory> GetAllStickerCategory()
        {
            lock (_scopedLock)
                return _stickerCategroies;
        }

        /// <summary>
        /// SetProxies takes the lock on its own before the category pass. A category present in
        /// both sets is replaced by the new object without removal; only keys missing from
        /// updateData trigger RemoveStickerPackage.
        /// </summary>
        public void Update(StickerMetaData updateData)
        {
            SetProxies(updateData.GetProxies());
            
            lock (_scopedLock)
            {
                // remove old category
                foreach (var item in _stickerCategroies)
                {
                    var key = item.Key;
                    var value = updateData.GetStickerCategory(key);
                    if (value == null)
                    {
                        // The removal uses the old category's own package id and type value.
                        StoreHelperAdapter.RemoveStickerPackage(item.Value.GetPkgId(), (int)item.Value.PackageType);
                    }
                }
                _stickerCategroies = new Dictionary<KeyValuePair<string, StickerPackageType>, StickerCategory>(updateData.GetAllStickerCategory());
            }
        }

        private readonly object _scopedLock = new();
        private Dictionary<string, string> _stickerProxies = new();
        /// <summary>
        /// A key pair that is added again replaces the earlier category.
        /// </summary>
        private Dictionary<KeyValuePair<string, StickerPackageType>, StickerCategory> _stickerCategroies = new();

    }
}
