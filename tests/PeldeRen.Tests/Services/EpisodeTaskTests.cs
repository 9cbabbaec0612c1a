/*
 * Checks the daily distribution task against a loopback site: the task names an anime ID, and the
 * manager fetches that anime's media and reports it back with a PUT. Three cases cover a report
 * being made, a media list that must not be reported, and a task with ID 0 that fetches nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.ClientLibrary.Tool;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using Xunit;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.Services
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class EpisodeTaskTests
    {
        [Theory]
        [InlineData("{\"AID\":5,\"AppId\":\"app\"}", "[{\"ServiceId\":\"media\"}]", true)]
        [InlineData("{\"AID\":5,\"AppId\":\"app\"}", "[{\"ServiceId\":\"LibraryService.LibraryConsumer\"}]", false)]
        [InlineData("{\"AID\":0}", null, false)]
        public async Task TheDailyTaskReportsTheMediaOfTheGivenAnime(string task, string media, bool reported)
        {
            ServiceContext.Bind();
            // The PUT is answered only when its body equals the fetched media text, so a report
            // has to send that text unchanged.
            using (var site = new Loopback((request, body) =>
                request == "GET /task" ? task
                : request == "GET /api/v2/media/app?aid=5" ? media
                : request == "PUT /report/5" && body == media ? "" : null))
            {
                // The task, report and API addresses are pointed at the loopback; {aid} in the
                // report address is filled with the anime ID, giving /report/5.
                Settings1.Default["DistributionTaskApi"] = site.Address + "task";
                Settings1.Default["DistributionReportApi"] = site.Address + "report/{aid}";
                HttpClientFactory.SiteAddresses["api.zensatec.com"] = site.Address;

                Assert.Equal(reported, await ServiceContext.Get<IDistributionTaskManager>().ExecuteEpTask());
                // Both the returned result and the presence of the PUT must match the expected
                // outcome.
                Assert.Equal(reported, site.Requests.Any(r => r.StartsWith("PUT /report/5")));
            }
        }
    }
}
