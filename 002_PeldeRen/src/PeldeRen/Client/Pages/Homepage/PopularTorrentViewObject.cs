using Zensatec.Entity.Model;

namespace PeldeRen.Client.Pages.Homepage
{
    /// <summary>
    /// One entry of the home page's popular torrent list.
    /// </summary>
    public class PopularTorrentViewObject
    {
        public PopularTorrentItem Data { get; set; }
    }
}
