/*
 * Describes one file inside a torrent for a bindable file list. Only IsChecked and IsCheckable
 * raise change notifications, so bound checkboxes refresh; the other properties raise nothing when
 * set. IsVideo tests the path's extension against a fixed list of playable ones.
 */
using System.Linq;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace Torlatro.DownloadCenter
{
    public class BtFile : NotifyPropertyChanged
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        private bool _isCheckable;
        public bool IsCheckable
        {
            get
            {
                return _isCheckable;
            }
            set
            {
                _isCheckable = value;
                OnPropertyChanged(nameof(IsCheckable));
            }
        }
        public int FileIndex { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string FileType { get; set; }

        public bool IsStreamButtonVisible { get; set; }

        public ICommand StreamCommand { get; set; }

        /// <summary>
        /// A null FilePath becomes "", which has no extension, so IsVideo is false. The match
        /// ignores case, so "movie.MKV" matches ".mkv".
        /// </summary>
        public bool IsVideo => CanPlayExtensions.Contains(System.IO.Path.GetExtension(FilePath ?? ""), System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns a new array on each read.
        /// </summary>
        public static string[] CanPlayExtensions => new string[] { ".avi", ".mkv", ".wmv", ".rmvb", ".mp4" };
    }
}
