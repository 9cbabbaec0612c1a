using System.Collections.Generic;

namespace Zensatec.ClientModel.Cache
{
    /// <summary>
    /// The library as written to its cache file.
    /// </summary>
    public class LibraryCacheEntity
    {
        public List<VideoFile> VideoFiles { get; set; }
    }
}
