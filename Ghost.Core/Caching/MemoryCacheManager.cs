using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace Ghost.Core.Caching
{
    /// <summary>
    /// Backed by the process-wide default MemoryCache, so every instance sees the same entries.
    /// </summary>
    public class MemoryCacheManager : ICacheManager
    {
        private readonly MemoryCache _memoryCache;

        public MemoryCacheManager()
        {
            _memoryCache = MemoryCache.Default;
        }

        public object Get(string key)
        {
            return _memoryCache.Get(key);
        }

        public object Get(string key, object type)
        {
            return _memoryCache.Get(key);
        }

        public void Set(string key, object data, int cacheTime = 0)
        {
            // Set replaces an existing key, so a second Set with the same key keeps the
            // second value. A cacheTime of 0 means one year absolute. Otherwise it is a sliding
            // window in minutes, e.g. 30 evicts after 30 minutes without access.
            _memoryCache.Set(key, data, cacheTime == 0 ? new CacheItemPolicy { AbsoluteExpiration = DateTime.Now.AddYears(1) } :
                new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(cacheTime) });
        }

        public bool IsSet(string key)
        {
            return _memoryCache.Contains(key);
        }

        /// <summary>
        /// Treats key as a prefix: Remove("user_") removes "user_1" and "user_2" as well as
        /// "user_".
        /// </summary>
        public void Remove(string key)
        {
            var keysToRemove = _memoryCache.Where(d => d.Key.StartsWith(key));
            foreach (var item in keysToRemove)
            {
                _memoryCache.Remove(item.Key);
            }
        }

        public void RemoveAll(string key)
        {
            // Always throws. Use Remove with a prefix or Clear instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empties the whole shared default cache, including entries set by other code in the
        /// process.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _memoryCache.AsEnumerable())
            {
                _memoryCache.Remove(item.Key);
            }
        }
    }
}
