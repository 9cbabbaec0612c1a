/*
 * Runs the comment service against a Loopback listener whose addresses are written into the
 * settings. Reading must parse the XML reply into comment items, and sending must post the comment
 * and take the new id from the JSON reply. The handler answers only the two exact requests it
 * expects, so any other path or body gets a 404 and fails the call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.ClientLibrary.Service;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.ClientLibrary
{
    public class CommentServiceTests
    {
        [Fact]
        public async Task ReadsAndSendsCommentsAtTheAddressesOfTheSettings()
        {
            // The XML holds two comments. The second has only blank text, and the test expects a
            // single item back, so a blank comment is not returned. The first has Mode 5, which
            // comes out as Top, and its CId 3 becomes the item's ID.
            using var site = new Loopback((request, body) =>
                request == "GET /comment/ab?from=0" ? "<Comments xmlns=\"http://schemas.datacontract.org/2004/07/CornService.Models\"><Comment Time=\"1.5\" Mode=\"5\" Color=\"255\" UId=\"u\" CId=\"3\">hi</Comment><Comment Mode=\"1\"> </Comment></Comments>"
                : request == "POST /comment/ab/t" && body.Contains("\"Mode\":4") ? "{\"Success\":true,\"CommentId\":42}"
                : null);
            // The service fills the {id}, {timestamp} and {token} placeholders. The handler
            // matches exact strings, so they must come out as ab, 0 and t in the path.
            Settings1.Default["GetGenericDanmakuUrl"] = site.Address + "comment/{id}?from={timestamp}";
            Settings1.Default["SendCommentUrl2"] = site.Address + "comment/{id}/{token}";
            Settings1.Default["SendCommentUrl"] = site.Address + "comment/{id}";
            // The user agent in the form the start sets (MainWindowViewModel), which every request carries.
            var userAgent = string.Format("Acplay-4/{0}/{1}", "WPF", typeof(ClientConfiguration).Assembly.GetName().Version);
            ClientConfiguration.Current.UserAgent = userAgent;
            var service = ServiceFactory.CommentService;

            var item = (await service.GetComments("ab")).Single();
            Assert.Equal(TextMode.Top, item.Mode);
            Assert.Equal(3, item.ID);

            // Bottom mode must be posted as Mode 4 in the JSON body before the handler replies
            // with CommentId 42.
            var sent = await service.SendComment(new MatchResult { EpisodeId = "ab", Token = "t" }, new DmItem { Message = "yo", Mode = TextMode.Bottom }, 1, 2);
            Assert.Equal(42, sent.ID);
            // Numeric ids are posted encrypted with the hidden key, which is only a placeholder.
            await Assert.ThrowsAsync<FormatException>(() => service.SendComment(new MatchResult { EpisodeId = "7" }, new DmItem(), 1, 2));
            // Only the read and the successful send reach the listener, so the numeric-id call
            // fails before any request is made.
            Assert.Equal(2, site.Requests.Count);
            Assert.All(site.Headers, h => Assert.Equal(userAgent, h["User-Agent"]));
        }
    }
}
