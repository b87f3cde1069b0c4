/*
 * Caches analytics results in a LazyCache store under keys of the form keyName-hashed keyValue,
 * and keeps a side index of the hashed values created under each key name. GetOrCreate fills the
 * cache and records new keys in that index. RemoveFromCache and ClearCache use the index to evict
 * entries. When Cache is null, nothing is cached or tracked and each call just runs the factory.
 */
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Belrofen.Common;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;

namespace Belrofen.Reserva.Analytics
{
    public class AnalyticsApiCaching
    {
        public IAppCache Cache { get; set; }
        public TItem GetOrCreate<TItem>(string keyName, string keyValue, Func<TItem> factory)
        {
            // keyValue is reassigned to its GetMd5Hash form, so the same hashed value is both part
            // of the cache key and what goes into _keys.
            keyValue = keyValue.GetMd5Hash();
            var cacheKey = $"{keyName}-{keyValue}";

            if (Cache != null)
            {
                var add = false;

                // add turns true only when this call's factory delegate runs, meaning the entry
                // was created here rather than found.
                var res = Cache.GetOrAdd(cacheKey, entry =>
                {
                    add = true;
                    SetDefaultCacheEntryOptions(entry);
                    return factory();
                });

                if (add)
                {
                    // Only created entries are recorded in the index, so RemoveFromCache by name
                    // and ClearCache can find them later.
                    SetKey(keyName, keyValue);

                    Log.Debug("Analytics - cached to key: {Key}", cacheKey);
                }
                else
                    Log.Debug("Analytics - fecthing from cache key: {Key}", cacheKey);

                return res;
            }
            else
            {
                return factory();
            }
        }
        public void RemoveFromCache(string keyName, string keyValue = null)
        {
            if (Cache is not null && !string.IsNullOrEmpty(keyName))
            {

                lock (_lock)
                {
                    // With a keyValue, it is hashed and only that one entry is evicted; with none,
                    // every hashed value tracked under keyName is evicted.
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                        keyValue = keyValue.GetMd5Hash();
                        Cache.Remove($"{keyName}-{keyValue}");
                    }
                    else if (_keys.TryGetValue(keyName, out var k))
                    {
                        foreach (var item in k)
                        {
                            Cache.Remove($"{keyName}-{item}");
                        }
                    }

                    // keyValue is the hashed form here, or empty, so it matches what SetKey
                    // stored.
                    RemoveKey(keyName, keyValue);
                }
            }
        }
        public void ClearCache()
        {
            if (Cache is not null)
            {
                lock (_lock)
                {
                    // Only entries recorded through GetOrCreate are evicted; other keys in Cache
                    // stay.
                    foreach (var item in _keys)
                        foreach (var keyValue in item.Value)
                        {
                            Cache.Remove($"{item.Key}-{keyValue}");
                        }
                    _keys.Clear();
                }
            }
        }

        private void SetDefaultCacheEntryOptions(ICacheEntry entry)
        {
            if (entry != null)
            {
                // An entry expires after one day without access, and after ten days at the latest
                // even if it is still being read.
                entry.SetSlidingExpiration(TimeSpan.FromDays(1));
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(10);

            }
        }

        /// <summary>
        /// Maps each key name to the set of hashed key values cached under it; all access goes
        /// through _lock.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _keys = new();
        private readonly object _lock = new();

        private void SetKey(string keyName, string keyValue)
        {
            lock (_lock)
            {
                if (_keys.TryGetValue(keyName, out var keyValues))
                {
                    if (!keyValues.Contains(keyValue))
                        keyValues.Add(keyValue);
                }
                else
                {
                    _keys.Add(keyName, new HashSet<string>() { keyValue });
                }
            }
        }
        private void RemoveKey(string keyName, string keyValue)
        {
            lock (_lock)
            {
                if (_keys.ContainsKey(keyName))
                {
                    // An empty keyValue drops the whole key name; otherwise only that value leaves
                    // the set, which may leave an empty set behind.
                    if (string.IsNullOrEmpty(keyValue))
                        _keys.Remove(keyName);
                    else
                        _keys[keyName]?.Remove(keyValue);
                }
            }
        }
    }
}
