namespace Torlatro.Cache
{


    /// <summary>
    /// 缓存管理器，用于确保缓存中每个类型的实体集合是稳定幂等的
    /// </summary>
    /// <typeparam name="T">缓存成员类型</typeparam>
    public interface ICacheEntityManager<T> where T : CacheEntity, new()
    {
        /// <summary>
        /// 获取当前的缓存实体集合
        /// </summary>
        System.Collections.Generic.IEnumerable<T> CacheEntities { get; }

        /// <summary>
        /// 向缓存集合添加传入的实体
        /// </summary>
        void AddCache(T newItem);

        /// <summary>
        /// 在缓存集合中移除传入的实体
        /// </summary>
        void RemoveCache(T newItem);
        /// <summary>
        /// 按照键在缓存集合中移除实体
        /// </summary>
        void RemoveCache(string key);

        /// <summary>
        /// 移除缓存集合中的所有实体
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// 在缓存集合中按照键查询实体
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>返回找到的实体的集合</returns>
        T[] QueryCache(string key);
    }
}
