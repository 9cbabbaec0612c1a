/*
 * Event data pairing a collection-change action with lists of added and removed visual items.
 */
using Zensatec.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public class DmItemChangedEventArgs : EventArgs
    {
        public System.Collections.Specialized.NotifyCollectionChangedAction Action;
        /// <summary>
        /// Public fields with no initializer, so either list stays null unless the raiser fills it.
        /// </summary>
        public List<Torlatro.DmEngine.VisualDmItem> NewAddedDmItems;
        public List<Torlatro.DmEngine.VisualDmItem> RemovedDmItems;
    }
}
