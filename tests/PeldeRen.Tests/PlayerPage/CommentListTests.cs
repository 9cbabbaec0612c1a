using System.Collections.ObjectModel;
using System.Linq;
using PeldeRen.Client.Pages.Applets;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Services;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.PlayerPage
{
    /// <summary>
    /// The player's view model and view name WPF types, which Mono cannot load; the comment list
    /// applet's view model does not.
    /// </summary>
    [Collection(TemporaryCacheDirectory.Name)]
    public class CommentListTests
    {
        [Fact]
        public void DeletingSelectedCommentsTakesThemOffThePlayingVideo()
        {
            ServiceContext.Bind();
            var comments = ServiceContext.Get<IContext>().VisualItemCollection;
            comments.ClearVisualDmItems();
            var added = comments.AddDmItems(new[] { new DmItem { Message = "first" }, new DmItem { Message = "second" } });
            var list = new CommentListVM();
            list.Initilize();

            list.SelectedItems = new ObservableCollection<VisualDmItem>(added.Take(1));
            list.DeleteComment.Execute(null);

            Assert.Equal(new[] { "second" }, list.Comments.Select(c => c.Message));
            comments.ClearVisualDmItems();
        }
    }
}
