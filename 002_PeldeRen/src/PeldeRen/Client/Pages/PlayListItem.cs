/*
 * Holds one playlist row's state for data binding: every property setter stores its value and then
 * raises PropertyChanged with that property's name, so bound UI elements re-read it. ToString
 * gives a display text, preferring the match result over the file name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using JetBrains.Annotations;

namespace PeldeRen.Client.Pages
{
    public class PlayListItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        private string _fileName;

        private string _matchResult;

        private string _thirdPartyCount;

        private ImageSource _fileImage;

        private bool _isCaching;
        private string _filePath;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising the event when nothing is subscribed. The
            // caller-filled name only applies when no name is passed, and every setter here passes
            // one explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The field is set before notifying because listeners read the property during the
                // event. There is no equality check, so assigning an unchanged value still raises
                // the event.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string MatchResult
        {
            get => _matchResult;
            set
            {
                _matchResult = value;
                OnPropertyChanged(nameof(MatchResult));
            }
        }

        public string ThirdPartyCount
        {
            get => _thirdPartyCount;
            set
            {
                _thirdPartyCount = value;
                OnPropertyChanged(nameof(ThirdPartyCount));
            }
        }

        public ImageSource FileImage
        {
            get => _fileImage;
            set
            {
                _fileImage = value;
                OnPropertyChanged(nameof(FileImage));
            }
        }

        public bool IsCaching
        {
            get => _isCaching;
            set
            {
                _isCaching = value;
                OnPropertyChanged(nameof(IsCaching));
            }
        }

        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        public override string ToString()
        {
            // Whitespace-only or null counts as no match. For example, with MatchResult "  " and
            // FileName "a.mp3", the result is "a.mp3".
            return string.IsNullOrWhiteSpace(MatchResult) ? FileName : MatchResult;
        }
    }
}
