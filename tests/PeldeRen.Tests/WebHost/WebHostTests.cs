/*
 * Runs the program's web host over real HTTP on loopback and checks its routes. These cover server
 * info, the token-guarded API, DLNA byte-range streaming, library streams by id, and subtitle and
 * comment files beside a video. IClassFixture shares one WebHostFixture among all tests of the
 * class, so the host starts once. The fixture sets the port and tokens in the global configuration
 * before starting the host. On dispose it stops the host, removes the videos from the library and
 * deletes their folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using PeldeRen.Tests.Cache;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;

namespace PeldeRen.Tests.WebHost
{
    /// <summary>Starts the program's web host on a free loopback port, with two videos in the program's library.</summary>
    public class WebHostFixture : IDisposable
    {
        /// <summary>
        /// These tokens go into the web-host configuration, and the tests send them back in query
        /// strings.
        /// </summary>
        public const string ApiToken = "api-token";
        public const string DlnaToken = "dlna-token";

        private readonly ILibraryManager library = MediaLibrary.LibraryTests.StartLibrary();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PeldeRen.Web." + Guid.NewGuid().ToString("N"));

        public WebHostFixture()
        {
            Directory.CreateDirectory(folder);
            // Two 100-byte files: ep0.mp4 holds byte values 0 to 99 and ep100.mp4 holds 100 to
            // 199, so any range that is read can be checked against its offsets.
            Videos = new[] { 0, 100 }.Select(start =>
            {
                var path = Path.Combine(folder, "ep" + start + ".mp4");
                File.WriteAllBytes(path, Enumerable.Range(start, 100).Select(i => (byte)i).ToArray());
                return library.AddVideoFile(path).GetAwaiter().GetResult();
            }).ToArray();

            // Port 0 lets the system pick a free port, which is read and then released so that the
            // host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            GlobalConfig.WebHost.Config.Port = port;
            GlobalConfig.WebHost.Config.ApiToken = ApiToken;
            GlobalConfig.WebHost.Config.DlnaToken = DlnaToken;
            FileStorage.HostController.StartHost();
            // Redirects are not followed, so a test can see a SeeOther answer and its Location.
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port) };
        }

        public VideoFile[] Videos { get; }

        public string VideoPath => Videos[0].Path;

        public HttpClient Client { get; }

        public void Dispose()
        {
            FileStorage.HostController.StopHost();
            library.RemoveVideoFilesByEntities(Videos).GetAwaiter().GetResult();
            Directory.Delete(folder, true);
        }
    }

    // Shares the collection of the other tests that bind the library manager.
    [Collection(TemporaryCacheDirectory.Name)]
    public class WebHostTests : IClassFixture<WebHostFixture>
    {
        // The API module path and the token's query key are hidden strings: their placeholder tokens.
        private const string Api = "/%2316240";
        private const string TokenQuery = "?%2317174=" + WebHostFixture.ApiToken;

        private readonly WebHostFixture host;

        public WebHostTests(WebHostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task RootAnswersTheServerInfo()
        {
            var text = await host.Client.GetStringAsync("/");

            Assert.Contains("Welcome", text);
            // Spaces are removed and case is ignored, so the JSON flag matches however the server
            // formats it.
            Assert.Contains("\"TokenRequired\":true", text.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public async Task VideoListNeedsTheApiTokenAndListsTheLibrary()
        {
            var refused = await host.Client.GetAsync(Api + "/video/list");
            // The right query key with a wrong value is refused the same way as no token at all.
            var wrong = await host.Client.GetAsync(Api + "/video/list?%2317174=other");
            var text = await host.Client.GetStringAsync(Api + "/video/list" + TokenQuery);

            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Contains(Path.GetFileName(host.VideoPath), text);
        }

        [Fact]
        public async Task DlnaStreamsARegisteredFileByByteRangeWithItsToken()
        {
            // The host hands out an id for the registered path. The DLNA route takes that id
            // rather than the path, together with the DLNA token, which is separate from the API
            // token.
            var id = FileStorage.HostController.RegisterName(host.VideoPath);
            var request = new HttpRequestMessage(HttpMethod.Get, "/uri?path=" + id + "&token=" + WebHostFixture.DlnaToken);
            // The range 10 to 19 is inclusive, ten bytes in all.
            request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(10, 19);

            var response = await host.Client.SendAsync(request);
            var forbidden = await host.Client.GetAsync("/uri?path=" + id + "&token=wrong");

            // The ten bytes at offsets 10 to 19 of the 100-byte ep0 come back, and their values
            // equal their offsets. A wrong DLNA token gets Forbidden rather than the API's
            // Unauthorized.
            Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
            Assert.Equal("bytes 10-19/100", response.Content.Headers.ContentRange.ToString());
            Assert.Equal(Enumerable.Range(10, 10).Select(i => (byte)i), await response.Content.ReadAsByteArrayAsync());
            Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        }

        [Fact]
        public async Task StatusAnswersAtItsRoute()
        {
            // The route's path is a hidden string: its placeholder token.
            var text = await host.Client.GetStringAsync(Api + "/%2317114" + TokenQuery);

            // A freshly started host reports nothing playing, at volume 100.
            Assert.Contains("\"playing\":false", text);
            Assert.Contains("\"volume\":100", text);
        }

        [Fact]
        public async Task StreamOfALibraryFileByIdNeedsItsTokenAndAnUnknownIdIsNotFound()
        {
            // A valid token's text format is a hidden string; a wrong token is refused either way.
            var refused = await host.Client.GetAsync("/QuickInfo/" + host.Videos[1].Id + ".mp4?token=AAAA");
            // With the same bad token, an unknown id gets NotFound rather than the redirect.
            var unknown = await host.Client.GetAsync("/QuickInfo/" + Guid.NewGuid() + ".mp4?token=AAAA");

            // 401, which forms authentication turns into a redirect to its log-in page.
            Assert.Equal(HttpStatusCode.SeeOther, refused.StatusCode);
            Assert.StartsWith("/login?returnUrl=", refused.Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }

        [Fact]
        public async Task ThePlayerPagesSubtitlesAndCommentsAreTheFilesBesideTheVideoById()
        {
            const string comments = "<i><d p=\"1.5,1,25,16777215\">hello</d></i>";
            // ChangeExtension puts ep0.xml and ep0.srt beside ep0.mp4; they are deleted with the
            // folder when the fixture is disposed.
            File.WriteAllText(Path.ChangeExtension(host.Videos[0].Path, "xml"), comments);
            File.WriteAllText(Path.ChangeExtension(host.Videos[0].Path, "srt"), "1\n00:00:01,000 --> 00:00:02,000\nhello\n");

            // Both routes take the library id, not a path, and find the files by the video's own
            // name.
            var subtitles = await host.Client.GetStringAsync("/api/subtitle/?path=" + host.Videos[0].Id);
            var response = await host.Client.GetAsync("/api/comment/" + host.Videos[0].Id + "/source.xml");
            var none = await host.Client.GetAsync("/api/comment/" + host.Videos[1].Id + "/source.xml");

            Assert.Contains("\"fileName\":\"ep0.srt\"", subtitles);
            Assert.Equal(comments, await response.Content.ReadAsStringAsync());
            // The comment file is sent unchanged as text/xml. ep100 has no comment file, so its
            // request gets NotFound.
            Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(HttpStatusCode.NotFound, none.StatusCode);
        }
    }
}
