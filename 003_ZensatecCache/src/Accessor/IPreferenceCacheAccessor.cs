/*
 * Typed settings addressed by a prefix plus key; Get takes a caller-supplied default value.
 */
namespace Zensatec.Cache.Accessor
{
    public interface IPreferenceCacheAccessor
    {
        T Get<T>(string prefix, string key, T defaultValue);
        void Set<T>(string prefix, string key, T value);
        void DeletePreference(string prefix, string key);
    }
}
