using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using PeldeRen.Tests.Cache;
using Torlatro.Injection;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.WebHost
{
    /// <summary>Starts the program's web host on a free loopback port, with one video in the library.</summary>
    public class WebHostFixture : IDisposable
    {
        public const string ApiToken = "api-token";
        public const string DlnaToken = "dlna-token";

        public WebHostFixture()
        {
            VideoPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(VideoPath, Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());
            TestLibrary.Files = new[] { new VideoFile { Id = Guid.NewGuid(), Path = VideoPath, Hash = "hash", AnimeTitle = "Title" } };
            InjectionContext.Default.Bind<ILibraryManager, TestLibrary>(true);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            GlobalConfig.WebHost.Config.Port = port;
            GlobalConfig.WebHost.Config.ApiToken = ApiToken;
            GlobalConfig.WebHost.Config.DlnaToken = DlnaToken;
            FileStorage.HostController.StartHost();
            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) };
        }

        public string VideoPath { get; }

        public HttpClient Client { get; }

        public void Dispose()
        {
            FileStorage.HostController.StopHost();
            File.Delete(VideoPath);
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
            Assert.Contains("\"TokenRequired\":true", text.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public async Task VideoListNeedsTheApiTokenAndListsTheLibrary()
        {
            var refused = await host.Client.GetAsync(Api + "/video/list");
            var wrong = await host.Client.GetAsync(Api + "/video/list?%2317174=other");
            var text = await host.Client.GetStringAsync(Api + "/video/list" + TokenQuery);

            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Contains(Path.GetFileName(host.VideoPath), text);
        }

        [Fact]
        public async Task DlnaStreamsARegisteredFileByByteRangeWithItsToken()
        {
            var id = FileStorage.HostController.RegisterName(host.VideoPath);
            var request = new HttpRequestMessage(HttpMethod.Get, "/uri?path=" + id + "&token=" + WebHostFixture.DlnaToken);
            request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(10, 19);

            var response = await host.Client.SendAsync(request);
            var forbidden = await host.Client.GetAsync("/uri?path=" + id + "&token=wrong");

            Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
            Assert.Equal("bytes 10-19/100", response.Content.Headers.ContentRange.ToString());
            Assert.Equal(Enumerable.Range(10, 10).Select(i => (byte)i), await response.Content.ReadAsByteArrayAsync());
            Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        }
    }

    internal class TestLibrary : ILibraryManager
    {
        public static VideoFile[] Files;

        public Task Initialize() => Task.CompletedTask;
        public ReadOnlyCollection<VideoFile> VideoFiles => new ReadOnlyCollection<VideoFile>(Files);
        public string[] LibraryFolders => new string[0];
        public bool IsInitializedBefore => true;
        public bool IsFileChanged { get; set; }
        public string ThumbnailCacheFolder => Path.GetTempPath();
        public Task RemoveVideoFilesByPath(params string[] videoFilePaths) => Task.CompletedTask;
        public Task<VideoFile> AddVideoFile(string filePath) => Task.FromResult<VideoFile>(null);
        public Task RemoveVideoFilesByEntities(params VideoFile[] videoFiles) => Task.CompletedTask;
        public Task Save() => Task.CompletedTask;
        public ILibraryBackgroundWorker GetBackgroundWorker(IProgress<string> progressReporter = null) => null;
        public Task<VideoFile> FindVideoFileByPath(string file) => Task.FromResult(Files.FirstOrDefault(f => f.Path == file));
        public Task AddLastPlay(string filePath) => Task.CompletedTask;
        public Task<VideoFile> FindVideoFileByEpisodeId(long episodeId) => Task.FromResult(Files.FirstOrDefault(f => f.EpisodeId == episodeId));
        public Task UpdateMatch(string hash, MatchResult match) => Task.CompletedTask;
        public Task<VideoFile> FindVideoFileByHash(string hash) => Task.FromResult(Files.FirstOrDefault(f => f.Hash == hash));
        public bool IsFileSupported(string filePath) => true;
        public bool AddLibraryFolder(string dirPath) => false;
        public bool RemoveLibraryFolder(string dirPath) => false;
        public Task<VideoFile> FindVideoFileById(string id) => Task.FromResult(Files.FirstOrDefault(f => f.Id.ToString() == id));
    }
}
