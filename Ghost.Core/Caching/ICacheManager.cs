namespace Ghost.Core.Caching
{
    /// <summary>
    /// In MemoryCacheManager, Remove works by key prefix and RemoveAll throws, so callers should
    /// not rely on exact-key removal.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>Get cache</summary>
        /// <param name="key"></param>
        /// <returns></returns>
        object Get(string key);

        /// <summary>Get cache</summary>
        /// <param name="key"></param>
        /// <returns></returns>
        object Get(string key, object type);

        /// <summary>Set cache</summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="cacheTime"></param>
        void Set(string key, object data, int cacheTime = 0);

        /// <summary>Is cache is set</summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool IsSet(string key);

        /// <summary>Remove cache</summary>
        /// <param name="key"></param>
        void Remove(string key);

        /// <summary>Remove all caches</summary>
        /// <param name="key"></param>
        void RemoveAll(string key);

        /// <summary>Clear cache</summary>
        void Clear();
    }
}
