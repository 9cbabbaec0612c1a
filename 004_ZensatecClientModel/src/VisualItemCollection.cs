using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Torlatro.DmEngine;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The comments of the current video as the overlay shows them; every change is told through
    /// VisualDmItemsChanged as Add or Remove.
    /// </summary>
    public class VisualItemCollection
    {
        public ObservableCollection<VisualDmItem> VisualDmItems { get; } = new ObservableCollection<VisualDmItem>();

        public event EventHandler<DmItemChangedEventArgs> VisualDmItemsChanged;

        public List<VisualDmItem> AddDmItems(IEnumerable<DmItem> dmItems)
        {
            var visualDmItems = dmItems.Select(dm => new VisualDmItem(dm)).ToList();
            AddVisualDmItems(visualDmItems.ToArray());
            return visualDmItems;
        }

        public void AddVisualDmItems(params VisualDmItem[] visualDmItems)
        {
            foreach (var item in visualDmItems)
                VisualDmItems.Add(item);
            VisualDmItemsChanged?.Invoke(this, new DmItemChangedEventArgs
            {
                Action = NotifyCollectionChangedAction.Add,
                NewAddedDmItems = visualDmItems.ToList()
            });
        }

        public void RemoveVisualDmItems(IEnumerable<VisualDmItem> visualDmItems)
        {
            // Items are compared as instances: equal comments from two sources stay apart. The set
            // is taken first, as callers pass queries over VisualDmItems itself.
            var toRemove = new HashSet<VisualDmItem>(visualDmItems, new SameInstance());
            var removed = new List<VisualDmItem>();
            for (var i = VisualDmItems.Count - 1; i >= 0; i--)
            {
                if (!toRemove.Contains(VisualDmItems[i])) continue;
                removed.Add(VisualDmItems[i]);
                VisualDmItems.RemoveAt(i);
            }
            removed.Reverse();
            RaiseRemoved(removed);
        }

        /// <summary>
        /// Told as the removal of every item, so listeners drop them one by one.
        /// </summary>
        public void ClearVisualDmItems()
        {
            var removed = VisualDmItems.ToList();
            VisualDmItems.Clear();
            RaiseRemoved(removed);
        }

        private void RaiseRemoved(List<VisualDmItem> removed)
        {
            VisualDmItemsChanged?.Invoke(this, new DmItemChangedEventArgs
            {
                Action = NotifyCollectionChangedAction.Remove,
                RemovedDmItems = removed
            });
        }

        private sealed class SameInstance : IEqualityComparer<VisualDmItem>
        {
            public bool Equals(VisualDmItem x, VisualDmItem y) => ReferenceEquals(x, y);

            public int GetHashCode(VisualDmItem obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
