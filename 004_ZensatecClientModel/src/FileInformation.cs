namespace Zensatec.ClientModel
{
    /// <summary>
    /// The local video file being matched and played.
    /// </summary>
    public class FileInformation
    {
        public string FilePath { get; set; }

        public string Hash { get; set; }

        public long FileSize { get; set; }

        public int VideoLength { get; set; }
    }
}
