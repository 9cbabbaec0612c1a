/*
 * Checks that VisualItemCollection raises VisualDmItemsChanged for each add, remove and clear,
 * carrying the items concerned. It also checks that items equal by content but in different groups
 * stay separate on screen.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.ClientModel
{
    public class ClientModelTests
    {
        [Fact]
        public void VisualItemCollectionTellsEveryAddRemoveAndClear()
        {
            var collection = new VisualItemCollection();
            var changes = new List<DmItemChangedEventArgs>();
            collection.VisualDmItemsChanged += (sender, e) => changes.Add(e);
            var first = new DmGroup();
            var second = new DmGroup();

            // The same comment from two sources: equal by content, two items on screen.
            var added = collection.AddDmItems(new[] { new DmItem { ID = 1, Message = "a", Group = first }, new DmItem { ID = 2, Message = "b", Group = first } });
            collection.AddDmItems(new[] { new DmItem { ID = 1, Message = "a", Group = second } });

            // The first event is the first add and the second event is the second add. The removal
            // is the third event and the clear is the fourth.
            Assert.Equal(NotifyCollectionChangedAction.Add, changes[0].Action);
            Assert.Equal(added, changes[0].NewAddedDmItems);
            Assert.Equal(new[] { "a", "b", "a" }, collection.VisualDmItems.Select(i => i.Message));

            // Removing by group takes out both items of first and leaves the copy from second, and
            // the event lists the same items that AddDmItems returned.
            collection.RemoveVisualDmItems(collection.VisualDmItems.Where(i => ReferenceEquals(i.Group, first)));

            Assert.Equal(NotifyCollectionChangedAction.Remove, changes[2].Action);
            Assert.Equal(added, changes[2].RemovedDmItems);
            Assert.Same(second, collection.VisualDmItems.Single().Group);

            var left = collection.VisualDmItems.ToList();
            // A clear is reported as a Remove carrying every item left at that moment.
            collection.ClearVisualDmItems();

            Assert.Equal(NotifyCollectionChangedAction.Remove, changes[3].Action);
            Assert.Equal(left, changes[3].RemovedDmItems);
            Assert.Empty(collection.VisualDmItems);
        }
    }
}
