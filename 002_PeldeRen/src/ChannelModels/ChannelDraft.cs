/*
 * Holds the editable state of a channel being added: a name, a stream URL, and a time length
 * picked from a fixed list of hour/label pairs. Name, Url and SelectedTimeLength raise
 * property-change notifications so bound controls refresh; TimeLength does not. The constructor
 * fills the list and preselects its first entry, 6 hours.
 */
using System.Collections.ObjectModel;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection.ModernUI;

namespace ChannelModels
{
    using PeldeRen.Client.AppWindow.Tv;

    internal class ChannelDraft : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// The backing fields are typed object, but the typed setters are their only writers, so
        /// the casts in the getters always match.
        /// </summary>
        private object name;
        private object url;
        private object selectedTimeLength;
        private ObservableCollection<HourTimePair> timeLength;
        public string Name
        {
            get => (string) name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Url
        {
            get => (string) url;
            set
            {
                url = value;
                OnPropertyChanged(nameof(Url));
            }
        }

        public HourTimePair SelectedTimeLength
        {
            get => (HourTimePair) selectedTimeLength;
            set
            {
                selectedTimeLength = value;
                OnPropertyChanged(nameof(SelectedTimeLength));
            }
        }
        /// <summary>
        /// This setter raises no notification, so a replacement collection would not reach existing
        /// bindings; the constructor assigns it before any view binds.
        /// </summary>
        public ObservableCollection<HourTimePair> TimeLength
        {
            get => timeLength;
            set => timeLength = value;
        }

        public ChannelDraft()
        {
            TimeLength = new ObservableCollection<HourTimePair>()
            {
                new HourTimePair(6, "6小时"),
                new HourTimePair(12, "12小时"),
                new HourTimePair(24, "1天（推荐）"),
                new HourTimePair(48, "2天"),
                new HourTimePair(72, "3天"),
                new HourTimePair(120, "5天"),
                new HourTimePair(168, "7天"),
                new HourTimePair(240, "10天"),
                new HourTimePair(360, "15天"),
                new HourTimePair(720, "30天"),
            };
            // Preselecting keeps SelectedTimeLength non-null from the start, which the add dialog
            // relies on when it reads Hour.
            this.SelectedTimeLength = TimeLength[0];
        }
    }
}
