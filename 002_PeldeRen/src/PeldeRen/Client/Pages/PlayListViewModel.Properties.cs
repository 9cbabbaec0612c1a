/*
 * Exposes the play list view model's state to data binding: each property reads and writes a
 * backing field of the partial class and, except the selected index, raises a change notification
 * under its own name on every assignment, even when the value is unchanged.
 */
using Torlatro.Injection.ModernUI;
using System.Collections.ObjectModel;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        public ObservableCollection<PlayListItem> PlayList
        {
            get { return playListItems; }
            set { playListItems = value; OnPropertyChanged(nameof(PlayList)); }
        }

        public int PlayListSelectedIndex
        {
            get { return playListSelectedIndex; }
            // Stores the index, then hands control to OnSelectedIndexChangedAsync instead of
            // notifying; its result is discarded, so the setter returns without waiting for it.
            set { playListSelectedIndex = value; OnSelectedIndexChangedAsync(); }
        }

        public string DetailFilePath
        {
            get { return detailFilePath; }
            set { detailFilePath = value; OnPropertyChanged(nameof(DetailFilePath)); }
        }

        public string DetailFileName
        {
            get { return detailFileName; }
            set { detailFileName = value; OnPropertyChanged(nameof(DetailFileName)); }
        }

        public string DetailFileSize
        {
            get { return detailFileSize; }
            set { detailFileSize = value; OnPropertyChanged(nameof(DetailFileSize)); }
        }

        public string DetailMatchResult
        {
            get { return detailMatchResult; }
            set { detailMatchResult = value; OnPropertyChanged(nameof(DetailMatchResult)); }
        }

        public ObservableCollection<Zensatec.Entity.ServiceEntity.RelatedItem> DetailThirdPartySource
        {
            get { return detailThirdPartySource; }
            set { detailThirdPartySource = value; OnPropertyChanged(nameof(DetailThirdPartySource)); }
        }

        public bool IsDetailPanelVisible
        {
            // Backed by isBusy, so this reads whatever isBusy holds; writing isBusy directly
            // raises no notification for this property.
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged(nameof(IsDetailPanelVisible)); }
        }

        public int ThirdPartySelectedIndex
        {
            // Backed by pendingIndex; the same sharing rule applies.
            get { return pendingIndex; }
            set { pendingIndex = value; OnPropertyChanged(nameof(ThirdPartySelectedIndex)); }
        }

        public bool IsBatchCaching
        {
            get { return isBatchCaching; }
            set { isBatchCaching = value; OnPropertyChanged(nameof(IsBatchCaching)); }
        }
    }
}
