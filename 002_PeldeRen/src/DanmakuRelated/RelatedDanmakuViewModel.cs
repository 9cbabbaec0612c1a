/*
 * Builds and maintains a list of editable entries, one for each danmaku group loaded from a file
 * that has a non-blank URL and is not ignored. LoadRelatedDetailsAsync groups the context's visual
 * items and turns each group into an entry through CreateEditItem. CreateEditItem links the
 * entry's confirm action to SaveShift and its cancel action to DeleteRelated. Both handlers share
 * state with the context: the DmGroup object held by each entry, the visual item collection and
 * the current file. The injected properties must be set before loading or editing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using CacheMappingExtensions;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Torlatro.DmEngine;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using TimeShiftEditor;

namespace DanmakuRelated
{
    /// <summary>
    /// View model that exposes the related entries for binding and raises change notifications
    /// through its base class.
    /// </summary>
    class RelatedDanmakuViewModel : InjectedNotifyPropertyChanged
    {
        IMatchManager matchManager;

        [Inject]
        public IMatchManager MatchManager { [MethodImpl(MethodImplOptions.NoInlining)] get => matchManager; [MethodImpl(MethodImplOptions.NoInlining)] set => matchManager = value; }
        IRelatedCacheAccessor relatedCacheAccessor;

        [Inject]
        public IRelatedCacheAccessor RelatedCacheAccessor { [MethodImpl(MethodImplOptions.NoInlining)] get => relatedCacheAccessor; [MethodImpl(MethodImplOptions.NoInlining)] set => relatedCacheAccessor = value; }
        IContext context;

        [Inject]
        public IContext Context { [MethodImpl(MethodImplOptions.NoInlining)] get => context; [MethodImpl(MethodImplOptions.NoInlining)] set => context = value; }
        ObservableCollection<ShiftEditItem> relatedDetailsCollection;

        /// <summary>
        /// Replacing the whole collection raises a notification here, while in-place Add and Remove
        /// calls notify through ObservableCollection.
        /// </summary>
        public ObservableCollection<ShiftEditItem> RelatedDetailsCollection { [MethodImpl(MethodImplOptions.NoInlining)] get => relatedDetailsCollection; [MethodImpl(MethodImplOptions.NoInlining)] set {
                relatedDetailsCollection = value;
                OnPropertyChanged("RelatedDetailsCollection");
            } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LoadRelatedDetailsAsync()
        {
            // Only file loads produce entries.
            if (Context.GetLoadType() == LoadType.File)
            {
                // Items are grouped by their DmGroup. For example, five items spread over groups
                // A, B and C, where C has a blank URL, produce two entries.
                var items = from grouping in Context.VisualItemCollection.VisualDmItems.GroupBy((VisualDmItem dm) => dm.Group)
                            where !string.IsNullOrWhiteSpace(grouping.Key.Url)
                            where !grouping.Key.Ignored
                            select CreateEditItem(grouping);
                RelatedDetailsCollection = new ObservableCollection<ShiftEditItem>(items);
            }
            else
            {
                // Loads without a file get an empty list rather than null, so bindings always see a
                // collection.
                RelatedDetailsCollection = new ObservableCollection<ShiftEditItem>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ShiftEditItem CreateEditItem(IGrouping<DmGroup, VisualDmItem> grouping)
        {
            var item = new ShiftEditItem();
            // The entry keeps the group object itself, so SaveShift and DeleteRelated can reach it
            // later.
            item.SetDanmakuGroup(grouping.Key);
            item.Provider = grouping.Key.Provider;
            item.Url = grouping.Key.Url;
            item.Shift = grouping.Key.Shift;
            item.IsEditing = false;
            // The delete action is hidden for groups whose provider matches the default or
            // personal group's provider.
            item.IsDeleteVisible = grouping.Key.Provider != DmGroup.Default.Provider && grouping.Key.Provider != DmGroup.Personal.Provider;
            item.Title = "\u852c\u835f\u8845\u8895\u865b\u837e\u8443\u891f";
            // Confirming saves the shift, while cancelling goes to deletion rather than just
            // closing the edit.
            item.SetConfirmedHandler(new Action<ShiftEditItem>(SaveShift));
            item.SetCancelledHandler(new Action<ShiftEditItem>(DeleteRelated));
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void DeleteRelated(ShiftEditItem item)
        {
            var messageBox = new MessageBoxEvent(string.Format("\u852c\u835f\u8845\u8895\u865b\u837e\u8443\u891f", item.Provider, item.Url, Environment.NewLine), "\u852c\u835f\u8845\u8895\u865b\u837e\u83d4\u838e", MessageBoxButton.YesNo);
            // Waits for the user's answer, and any result other than Yes returns before anything
            // is changed.
            await EventBaseExtension.Invoke(messageBox, null);
            if (messageBox.MessageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            // The cache key is built from the entry's current provider, URL and shift, together
            // with the current file.
            var relatedEntity = EntityMappers.ToRelatedEntity(new RelatedItem { Provider = item.Provider, Url = item.Url, Shift = item.Shift }, Context.CurrentFile);
            await RelatedCacheAccessor.RemoveRelated(relatedEntity);
            // ReferenceEquals removes only the items belonging to this exact group object, not
            // items from other groups that merely compare equal.
            Context.VisualItemCollection.RemoveVisualDmItems(Context.VisualItemCollection.VisualDmItems.Where(di => ReferenceEquals(di.Group, item.GetDanmakuGroup())));
            RelatedDetailsCollection.Remove(item);
            // Down-voting happens only when there is a current match and it counts as a normal
            // match.
            if (Context.CurrentMatch != null && MatchResultExtensions.IsNormalMatch(Context.CurrentMatch))
            {
                await MatchManager.DownVoteRelated(Context.CurrentMatch.EpisodeId, item.Url);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void SaveShift(ShiftEditItem item)
        {
            // Writing the shift into the shared group object first means the loaded items see the
            // new value before it is persisted as a one-element batch.
            item.GetDanmakuGroup().Shift = item.Shift;
            var relatedEntity = EntityMappers.ToRelatedEntity(new RelatedItem { Provider = item.Provider, Url = item.Url, Shift = item.Shift }, Context.CurrentFile);
            await RelatedCacheAccessor.AddRelated(new[] { relatedEntity });
        }
    }
}
