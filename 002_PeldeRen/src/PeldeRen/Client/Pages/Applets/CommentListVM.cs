/*
 * Holds the comments of the playing video for the comment list applet. Commands act on the current
 * selection: edit the first item's appearance, copy the messages, remove them from the shared
 * collection, or post each selected comment's source again.
 */
namespace PeldeRen.Client.Pages.Applets
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using FirstFloor.ModernUI;
    using FirstFloor.ModernUI.Presentation;
    using PeldeRen.Client.Player;
    using Torlatro.DmEngine;
    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;
    using Zensatec.ClientModel;

    /// <summary>
    /// The comments of the playing video, for the comment list applet.
    /// </summary>
    internal class CommentListVM : InjectedNotifyPropertyChanged, IDisposable
    {
        private ObservableCollection<VisualDmItem> comments;

        [Inject]
        public IContext Context { get; set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        /// <summary>
        /// The setter raises a change notification, so the list rebinds when Initilize or Dispose
        /// replaces the collection.
        /// </summary>
        public ObservableCollection<VisualDmItem> Comments
        {
            get { return comments; }
            set
            {
                comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        /// <summary>
        /// Starts empty and is filled by the view's selection; every command reads it when it runs.
        /// </summary>
        public ObservableCollection<VisualDmItem> SelectedItems { get; set; } = new ObservableCollection<VisualDmItem>();

        public ICommand EditComment { get; }
        public ICommand CopyCommment { get; }
        public ICommand DeleteComment { get; }
        public ICommand UpdateRelated { get; }

        public CommentListVM()
        {
            EditComment = new RelayCommand(o =>
            {
                // Only the first selected comment is edited, and nothing happens with no
                // selection.
                var item = SelectedItems.FirstOrDefault();
                if (item != null)
                    new ChooseCommentAppearanceWindow(item).ShowDialogEx();
            });
            // Messages are joined with line breaks in selection order.
            CopyCommment = new RelayCommand(o => Clipboard.SetText(string.Join(Environment.NewLine, SelectedItems.Select(item => item.Message))));
            // The selection is copied to a list before removal, so the removal does not read a
            // collection that may change as items go.
            DeleteComment = new RelayCommand(o => Context.VisualItemCollection.RemoveVisualDmItems(SelectedItems.ToList()));
            // The sources of the selected comments are posted again with their current shift.
            UpdateRelated = new RelayCommand(async o =>
            {
                // Comments without a group, and groups with a blank address, are skipped. Distinct
                // posts a group shared by many comments once.
                foreach (var group in SelectedItems.Select(item => item.Group).Where(group => group != null && !string.IsNullOrWhiteSpace(group.Url)).Distinct())
                    await MatchManager.PostRelated(Context.CurrentFile.FilePath, group.Provider, group.Url, group.Shift);
            });
        }

        public void Initilize()
        {
            // Must run before Comments has a value; it shares the context's live collection rather
            // than a copy.
            Comments = Context.VisualItemCollection.VisualDmItems;
        }

        public void Dispose()
        {
            // Both references are cleared. Commands run after Dispose find SelectedItems null.
            SelectedItems = null;
            Comments = null;
        }
    }
}
