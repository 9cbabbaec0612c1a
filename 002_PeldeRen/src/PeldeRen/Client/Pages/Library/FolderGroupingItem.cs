/*
 * Models a folder tree node for library grouping: each folder keeps its child folders in Items and
 * its FullPath. Changes to Items and IsExpanded are reported through PropertyChanged so bound
 * views refresh.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using FirstFloor.ModernUI.Annotations;
using System.Runtime.CompilerServices;

namespace PeldeRen.Client.Pages.Library
{
    public class FolderGroupingItem : GroupingItem, INotifyPropertyChanged
    {
        public ObservableCollection<FolderGroupingItem> Items
        {
            get => _items; 
            set
            {
                // Replacing the collection is announced here; adds and removes inside it are
                // reported by ObservableCollection itself.
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public string FullPath { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // The notification is raised even when the value is unchanged.
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                // Setting a single child's IsExpanded runs this same setter, so a chain of
                // one-child folders expands all the way down.
                if (value == true && Items.Count == 1)
                {
                    Items[0].IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Starting with an empty collection keeps the Items.Count check in IsExpanded from meeting
        /// null.
        /// </summary>
        private ObservableCollection<FolderGroupingItem> _items = new ObservableCollection<FolderGroupingItem>();
        private bool _isExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
