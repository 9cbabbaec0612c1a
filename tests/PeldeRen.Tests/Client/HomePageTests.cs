/*
 * Loads the home page's view model with services from ServiceBootstrapper, a frame helper held as
 * null and one recent play of a new video file, against a Loopback that answers nothing. It checks
 * that the play is listed with a play command and that the last-play panel is shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.Client.Pages;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Xunit;
using Zensatec.ClientModel;
using SwaggerConfiguration = IO.Swagger.Client.Configuration;

namespace PeldeRen.Tests.Client
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class HomePageTests
    {
        [Fact]
        public async Task TheHomePageListsTheRecentPlays()
        {
            TemporaryCacheDirectory.Use();
            ServiceBootstrapper.RegisterServices();
            ServiceContext.HoldAsNull(typeof(IFrameHelperManager));
            var file = ServiceContext.NewVideoFile("ep01.mkv");
            try
            {
                // No request gets an answer, so the list can only come from the recent play added
                // locally.
                using (var backEnd = new Loopback((request, body) => null))
                {
                    SwaggerConfiguration.Default.BasePath = backEnd.Address;
                    await ServiceContext.Get<IRecentPlayManager>().AddRecentPlay(new FileInformation { FilePath = file }, TimeSpan.FromSeconds(30));
                    // As the page does when it loads.
                    var home = new WelcomeViewModel();
                    await home.Initialize();

                    Assert.Equal(new[] { file }, home.RecentPlayCollection.Select(r => r.FilePath));
                    Assert.NotNull(home.RecentPlayCollection.Single().PlayCommand);
                    Assert.True(home.IsLastPlayVisible);
                }
            }
            finally
            {
                // The page's handlers would answer the other tests' events.
                foreach (var key in new[] { LoadEvent.IDENTIFY, "StopDownloadingTask", ShowBrowserEvent.Identity, RegisterRequiredEvent.IDENTITY, ShowBangumiDetailsEvent.IDENTITY, "SearchEvent", "SearchResourcePage" })
                    EventHub.UnregisterHandler(key);
                // Runs after the page's handlers are removed, restoring ServiceContext's bindings
                // for the next test whatever the outcome.
                ServiceContext.Bind();
            }
        }
    }
}
