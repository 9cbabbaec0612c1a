/*
 * Holds the outcome of parsing a magnet link or torrent file for data binding: the magnet text,
 * its hash, the torrent file path, a success flag and an error message. Each setter stores its
 * value and always raises a change notification, even when the value is unchanged, so bound views
 * refresh on every assignment.
 */
using FirstFloor.ModernUI.Presentation;

namespace Torlatro.DownloadCenter
{
    public class MagnetParseResult : NotifyPropertyChanged
    {
        private string _magnet;

        public string Magnet
        {
            get { return _magnet; }
            set { _magnet = value; OnPropertyChanged(nameof(Magnet)); }
        }

        private string _hash;

        public string Hash
        {
            get { return _hash; }
            set { _hash = value; OnPropertyChanged(nameof(Hash)); }
        }

        private bool _parseSuccessed;

        public bool ParseSuccessed
        {
            get { return _parseSuccessed; }
            set { _parseSuccessed = value; OnPropertyChanged(nameof(ParseSuccessed)); }
        }

        private string _torrentFilePath;

        public string TorrentFilePath
        {
            get { return _torrentFilePath; }
            set { _torrentFilePath = value; OnPropertyChanged(nameof(TorrentFilePath)); }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }
    }
}
