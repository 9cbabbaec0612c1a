/*
 * Background command that reports itself runnable when a cache.dan file is present under the
 * configured cache manager path; its name is a fixed string.
 */
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Torlatro;
using Torlatro.Injection;
using log4net;
using System.IO;
using System.Threading.Tasks;

namespace CacheMaintenance
{
    internal class CacheMaintenanceCommand : GeneralInjected, IBackgroundCommand
    {
        [Inject]
        public ICacheEntityManager CacheEntityManager { get; set; }
        [Inject]
        public IMatchManager MatchManager { get; set; }
        [Inject]
        public IRelatedCacheAccessor CacheAccessor { get; set; }

        public string Name { get { return "转换补丁数据"; } }

        public async Task Execute(object a)
        {
        }

        public async Task<bool>  CanExecute(object a)
        {
            // Two locations are checked, the cache manager folder itself and its .dan_cache
            // subfolder, and either one is enough; only existence is tested, not the file
            // contents.
            return File.Exists(TorlatroDmConfig.Instance.CacheManagerPath + Path.DirectorySeparatorChar.ToString() + @"\cache.dan") || File.Exists(TorlatroDmConfig.Instance.CacheManagerPath + Path.DirectorySeparatorChar.ToString() + @"\.dan_cache\cache.dan");
        }
    }
}
