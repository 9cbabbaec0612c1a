/*
 * Checks that the TV manager fills the channel-info address template from settings with the
 * channel id and token, fetches it, and reads the JSON reply.
 */
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.Tests.ClientLibrary;
using Xunit;

namespace PeldeRen.Tests.WebHost
{
    public class TvManagerTests
    {
        [Fact]
        public async Task PrivateChannelInfoComesFromTheTvServiceAddress()
        {
            using var site = new Loopback((request, body) =>
                request == "GET /tv/room?token=key" ? "{\"Address\":\"http://127.0.0.1/live\",\"StartTime\":\"1\",\"EndTime\":\"2\",\"Rank\":3}" : null);
            // {channelId} and {token} become room and key, which gives the only request the site
            // answers.
            Settings1.Default["TvChannelInfoApi"] = site.Address + "tv/{channelId}?token={token}";

            var info = await new TvManagement.TvManager().GetChannelInfo("room", "key");

            Assert.Equal("http://127.0.0.1/live", info.Address);
            Assert.Equal("2", info.EndTime);
            Assert.Equal(3, info.Rank);
        }
    }
}
