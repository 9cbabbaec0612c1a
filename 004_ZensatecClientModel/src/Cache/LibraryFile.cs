namespace Zensatec.ClientModel.Cache
{
    /// <summary>
    /// A file kept in the library; Duration is in seconds and unknown until the file is read.
    /// </summary>
    public class LibraryFile
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public string Hash { get; set; }

        public int? Duration { get; set; }
    }
}
