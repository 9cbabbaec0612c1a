/*
 * Lets a plain path string convert implicitly to a FolderEntry, taking the folder name from the
 * path's last segment.
 */
using System.IO;

namespace FolderModels
{
    class FolderEntry
    {
        public string FolderPath { get; set; }
        public string FolderName { get; set; }

        public static implicit operator FolderEntry(string path)
        {
            return new FolderEntry { FolderPath = path, FolderName = new DirectoryInfo(path).Name };
        }
    }
}
