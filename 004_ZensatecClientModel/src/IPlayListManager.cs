using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The play list, kept across runs, and the order it plays in.
    /// </summary>
    public interface IPlayListManager
    {
        ObservableCollection<string> PlayList { get; }

        LoopMode LoopMode { get; set; }

        /// <summary>
        /// False when the file is in the list already.
        /// </summary>
        bool AddFile(string file);

        Task RemoveFile(string file);

        Task ResetPlayList(string[] files);

        void ClearPlayList();

        /// <summary>
        /// Null when the list ends here.
        /// </summary>
        Task<string> GetNextItem(string currentFile);

        Task<string> GetPreviousItem(string currentFile);
    }
}
