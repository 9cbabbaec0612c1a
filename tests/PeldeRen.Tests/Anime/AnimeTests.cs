/*
 * Tests the anime view models against a local HTTP back end. RunAsync starts a Loopback that
 * answers every login with a fixed success reply and passes all other requests to the test's
 * answer function. It points the generated Swagger client at that back end, signs in a
 * UserManager, and runs the test's job while the back end is still listening. Each test then
 * checks the view model's properties after the back end is disposed. Tests that need a library get
 * an empty one whose cache sits in its own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AccountManagement;
using LibraryManagement;
using Newtonsoft.Json.Linq;
using PeldeRen.Client.Pages.User;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using PeldeRen.Tests.Services;
using ViewModels3;
using Xunit;
using ModeFlags;
using Zensatec.Bangumi.Queue;
using Zensatec.ClientModel;
using Zensatec.Entity.Model;
using SwaggerConfiguration = IO.Swagger.Client.Configuration;

namespace PeldeRen.Tests.Anime
{
    /// <summary>
    /// The anime pages' view models against a back end on 127.0.0.1, signed in as the pages need.
    /// The search window and the search pages are WPF; their search goes through IMatchManager.
    /// </summary>
    [Collection(TemporaryCacheDirectory.Name)]
    public class AnimeTests
    {
        /// <summary>
        /// The reply to "POST /Auth/Login"; RunAsync expects the login to return an empty string.
        /// </summary>
        private const string LoggedIn = "{\"success\":true,\"userId\":7,\"userName\":\"user\",\"screenName\":\"Name\",\"token\":\"jwt-new\"}";

        /// <summary>
        /// xUnit builds a new instance for each test, so the services are bound again before every
        /// test.
        /// </summary>
        public AnimeTests() => ServiceContext.Bind();

        /// <summary>
        /// answer is given the request as "METHOD path?query" and its body; a request it does not
        /// recognise gets null. The back end is disposed only after job completes, so every call
        /// the job makes must finish inside it.
        /// </summary>
        private static async Task RunAsync(Func<string, string, object> answer, Func<UserManager, Task> job)
        {
            using (var backEnd = new Loopback((request, body) => request == "POST /Auth/Login" ? LoggedIn : answer(request, body)))
            {
                // This is the client's shared default configuration, so it must be set before the
                // UserManager logs in.
                SwaggerConfiguration.Default.BasePath = backEnd.Address;
                var manager = new UserManager();
                Assert.Equal("", await manager.TryLoginMainUser("user", "good"));
                await job(manager);
            }
        }

        /// <summary>A library with no files, its cache under a folder of its own.</summary>
        private static ILibraryManager EmptyLibrary()
        {
            // The current directory is process-wide; it is changed only while the library
            // initialises, so that its cache is created in the new folder.
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PeldeRen.Anime." + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var library = new LibraryManager();
                // GetResult rethrows the task's own exception, and finally still restores the
                // directory.
                library.Initialize().GetAwaiter().GetResult();
                return library;
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        [Fact]
        public async Task SearchReturnsTheAnimeTheServerLists()
        {
            var matchManager = ServiceContext.Get<IMatchManager>();
            SearchAnimeResponse response = null;
            // Only the exact keyword query gets a reply, so a different query string makes the
            // search fail.
            await RunAsync((request, body) => request == "GET /Search/SearchAnimeAsync?keyword=abc"
                ? "{\"success\":true,\"animes\":[{\"animeId\":5,\"animeTitle\":\"A\"},{\"animeId\":6,\"animeTitle\":\"B\"}]}" : null,
                async m => response = await matchManager.SearchAnime("abc"));

            Assert.Equal(new[] { (5, "A"), (6, "B") }, response.animes.Select(a => (a.animeId, a.animeTitle)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task FavouritingAndRatingReachTheBackEnd(bool accepted)
        {
            var sent = new List<JObject>();
            var model = new BangumiDetailViewModel { AnimeId = 5, UserRating = 3 };
            // Each flag starts as the opposite of the expected result, so the asserts pass only if
            // both calls really set them.
            bool favourited = !accepted, rated = !accepted;
            await RunAsync((request, body) =>
            {
                if (request != "POST /Favorite/AddFavorite") return null;
                sent.Add(JObject.Parse(body));
                return accepted ? "{\"success\":true}" : "{\"success\":false}";
            }, async m =>
            {
                model.SetUserManager(m);
                favourited = await model.PostWatchedAsync(FavoriteStatus.finished);
                rated = await model.PostRatingAsync(4);
            });

            Assert.Equal(accepted, favourited);
            Assert.Equal(accepted, rated);
            Assert.Equal(accepted, model.HasPendingChanges());
            // The service rates out of 10; the status posted first stays with the rating.
            Assert.Equal(new[] { (5, 1, 6), (5, accepted ? 1 : 0, 8) },
                sent.Select(o => ((int)o["animeId"], (int)o["favoriteStatus"], (int)o["rating"])));
            // A rejected post leaves the rating at its starting 3; an accepted one takes the 4
            // that was posted as 8.
            Assert.Equal(accepted ? 4 : 3, model.UserRating);
        }

        [Fact]
        public async Task TheDetailsPageShowsTheSeriesAsTheServerHasIt()
        {
            var model = new BangumiDetailViewModel { AnimeId = 5 };
            // Built before RunAsync, while the current directory is still the test's own.
            model.SetLibraryManager(EmptyLibrary());
            await RunAsync((request, body) => request == "GET /Bangumi/GetBangumiDetails?animeId=5"
                ? "{\"success\":true,\"bangumi\":{\"animeId\":5,\"animeTitle\":\"A\",\"isFavorited\":true,\"favoriteStatus\":\"abandoned\",\"userRating\":8,\"comment\":\" \"," +
                  "\"episodes\":[{\"episodeId\":51,\"lastWatched\":\"2020-01-01T00:00:00\",\"airDate\":\"2019-12-01T00:00:00\"},{\"episodeId\":52,\"airDate\":\"2020-01-01T00:00:00\"},{\"episodeId\":53}]}}" : null,
                async m =>
                {
                    model.SetUserManager(m);
                    await model.RefreshAsync(false);
                });

            Assert.Equal("A", model.AnimeTitle);
            // The server's 8 out of 10 shows as 4, and a blank comment shows as the placeholder
            // text asserted below.
            Assert.Equal(4, model.UserRating);
            Assert.Equal("无", model.Comment);
            Assert.True(model.IsAbandoned);
            Assert.Equal((3, 1), (model.EpisodeTotal, model.EpisodeWatched));
            // Episode 51 has lastWatched, 52 has only an air date in the past, and 53 has neither,
            // which gives the three statuses in this order.
            Assert.Equal(new[] { AirStatus.WatchedAlready, AirStatus.NotWatchedYet, AirStatus.NotOnAir }, model.Episodes.Select(e => e.AirStatus).ToArray());
            // The library is empty, so no episode is matched to a local file.
            Assert.All(model.Episodes, e => Assert.Null(e.LocalMatchedFilePath));
        }

        [Fact]
        public async Task TheQueueListsTheEpisodesTheServerSends()
        {
            // The dates are relative to now, so "Recent" (3 days ago) and "Older" (5 months ago)
            // fall on either side of the three-month split whenever the test runs.
            var reply = new JObject
            {
                ["success"] = true,
                ["bangumiList"] = new JArray(
                    Show(1, "Recent", DateTime.Now.AddDays(-3), 11, 12),
                    Show(2, "Older", DateTime.Now.AddMonths(-5), 21)),
                ["unwatchedBangumiList"] = new JArray(Show(3, "Unwatched", null, 31)),
            }.ToString();
            var queue = new BangumiQueueViewModel { LibraryManager = EmptyLibrary() };
            await RunAsync((request, body) => request == "GET /Bangumi/GetQueueDetails" ? reply : null, async m =>
            {
                queue.UserManager = m;
                await queue.LoadQueueAsync();
            });

            // Formats each list as "title:ids", with "+" after an episode whose library file
            // exists; the library is empty, so no "+" is expected.
            string Listed(IEnumerable<BangumiQueueDetailsV2> list) =>
                string.Join(";", list.Select(b => b.animeTitle + ":" + string.Join(",", b.episodes.Select(e => e.episodeId + (e.IsLibraryFileExists ? "+" : "")))));
            Assert.Equal("Recent:11,12", Listed(queue.Last3MonthBangumiList));
            Assert.Equal("Older:21", Listed(queue.OlderBangumiList));
            Assert.Equal("Unwatched:31", Listed(queue.UnwatchedBangumiList));
            Assert.True(queue.IsLast3MonthBangumiListVisible && queue.IsOlderBangumiListVisible && queue.IsUnwatchedBangumiListVisible);
            // The loading flag must be cleared once LoadQueueAsync completes.
            Assert.False(queue.IsLoading);
        }

        [Theory]
        [InlineData(ModeFlag.None, "A,B,C,D,E")]
        [InlineData(ModeFlag.OnAir | ModeFlag.Watching, "A")]
        [InlineData(ModeFlag.NotOnAir | ModeFlag.Finished, "B")]
        [InlineData(ModeFlag.Finished, "B,D")]
        [InlineData(ModeFlag.Abandoned, "C")]
        internal async Task TheFavouritesListShowsWhatTheFilterAsksFor(ModeFlag filter, string expected)
        {
            var model = new UserFavoriteControlViewModel();
            await RunAsync((request, body) => request == "GET /Favorite/GetUserFavorite?onlyOnAir=false"
                ? "{\"success\":true,\"favorites\":[" +
                  "{\"animeTitle\":\"A\",\"isOnAir\":true,\"episodeTotal\":12,\"episodeWatched\":3,\"lastFavoriteTime\":\"2020-04-01T00:00:00\"}," +
                  "{\"animeTitle\":\"B\",\"episodeTotal\":12,\"episodeWatched\":12,\"lastFavoriteTime\":\"2020-03-01T00:00:00\"}," +
                  "{\"animeTitle\":\"C\",\"episodeTotal\":12,\"episodeWatched\":2,\"favoriteStatus\":2,\"lastFavoriteTime\":\"2020-02-01T00:00:00\"}," +
                  "{\"animeTitle\":\"D\",\"isOnAir\":true,\"episodeTotal\":12,\"episodeWatched\":5,\"favoriteStatus\":1,\"lastFavoriteTime\":\"2020-01-01T00:00:00\"}," +
                  "{\"animeTitle\":\"E\",\"episodeWatched\":3,\"lastFavoriteTime\":\"2019-01-01T00:00:00\"}]}" : null,
                async m =>
                {
                    model.UserManager = m;
                    await model.RefreshFavoritesAsync();
                });

            // The filter is set only after the favourites have loaded, so the collection is
            // filtered again from the full list. Tracing the rows: A is on air with 3 of 12
            // watched; B has 12 of 12 watched; C has status 2; D is on air with status 1; E has no
            // total. With no flag, all five appear in the server's order.
            model.DisplayType = filter;
            Assert.Equal(expected, string.Join(",", model.FavoriteCollection.Select(f => f.AnimeTitle)));
        }

        /// <summary>
        /// A null lastWatched is written as a JSON null, and each episode is titled "E" followed by
        /// its id.
        /// </summary>
        private static JObject Show(int animeId, string title, DateTime? lastWatched, params long[] episodeIds) => new JObject
        {
            ["animeId"] = animeId,
            ["animeTitle"] = title,
            ["lastWatched"] = lastWatched,
            ["episodes"] = new JArray(episodeIds.Select(id => new JObject { ["episodeId"] = id, ["episodeTitle"] = "E" + id })),
        };
    }
}
