/*
 * Contract for a typed cache: enumerate entries, add them, remove by entry, by key or all at once,
 * and look up by key.
 */
using System.Collections.Generic;

namespace Torlatro.Cache
{
    public interface ICacheManager<T> where T : CacheEntity, new()
    {
        IEnumerable<T> CacheEntities { get; }

        void AddCache(T newItem);

        void RemoveCache(T newItem);

        void RemoveCache(string key);

        void RemoveAll();

        T[] QueryCache(string key);
    }
}
