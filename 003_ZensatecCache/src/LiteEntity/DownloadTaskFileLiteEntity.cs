namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// One file of a saved download task, stored inside the task document.
    /// </summary>
    public class DownloadTaskFileLiteEntity
    {
        public int FileIndex { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public double Progress { get; set; }

        public long FileSize { get; set; }
    }
}
