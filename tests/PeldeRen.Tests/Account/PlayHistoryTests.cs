/*
 * Checks the play-history page model against a Loopback back end that answers only the login and
 * the history query. The test registers the services, signs the main user in through the injected
 * IUserManager, builds a PlayHistoryViewModel and waits for its PlayHistories change before
 * reading the list. The bindings are reset in the finally block whatever the outcome.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AnimeViewModels2;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.Injection;
using Xunit;
using Zensatec.ClientModel;
using SwaggerConfiguration = IO.Swagger.Client.Configuration;

namespace PeldeRen.Tests.Account
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class PlayHistoryTests
    {
        [Fact]
        public async Task TheSignedInUsersHistoryIsListedNewestFirst()
        {
            TemporaryCacheDirectory.Use();
            ServiceBootstrapper.RegisterServices();
            try
            {
                using (var backEnd = new Loopback((request, body) =>
                    request == "POST /Auth/Login" ? "{\"success\":true,\"userId\":7,\"userName\":\"user\",\"token\":\"jwt-h\"}"
                    : request.StartsWith("GET /PlayHistory/GetUserPlayHistory?") ? "{\"success\":true,\"playHistoryAnimes\":["
                        + "{\"animeId\":1,\"animeTitle\":\"Old\",\"episodes\":[{\"episodeId\":12,\"lastWatched\":\"2024-01-02T00:00:00\"}]},"
                        + "{\"animeId\":2,\"animeTitle\":\"New\",\"episodes\":[{\"episodeId\":22,\"lastWatched\":\"2024-03-01T00:00:00\"},{\"episodeId\":21}]}]}"
                    : null))
                {
                    SwaggerConfiguration.Default.BasePath = backEnd.Address;
                    await InjectionContext.Default.GetObject<IUserManager>().TryLoginMainUser("user", "good");

                    var listed = new TaskCompletionSource<bool>();
                    var viewModel = new PlayHistoryViewModel();
                    ((INotifyPropertyChanged)viewModel).PropertyChanged += (s, e) => { if (e.PropertyName == "PlayHistories") listed.TrySetResult(true); };
                    // The ten-second delay only bounds the wait and does not fail the test. A list
                    // that never arrives therefore shows up as failed assertions below.
                    await Task.WhenAny(listed.Task, Task.Delay(10000));

                    // Anime 2's episode was watched later than anime 1's, so New must come before
                    // Old even though the reply sends Old first.
                    Assert.Equal(new[] { "New", "Old" }, viewModel.PlayHistories.Select(a => a.AnimeTitle));
                    // The reply lists New's episodes as 22 then 21, with 21 having no lastWatched,
                    // yet the page must give 21, 22.
                    Assert.Equal(new long[] { 21, 22 }, viewModel.PlayHistories[0].Episodes.Select(e => e.episodeId));
                }
            }
            finally
            {
                // Runs even when an assertion throws, so the next test in the collection starts
                // from ServiceContext.Bind's bindings rather than the bootstrapper's.
                ServiceContext.Bind();
            }
        }
    }
}
