using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using PeldeRen.ClientLibrary;
using PeldeRen.ClientLibrary.Provider;
using PeldeRen.ClientLibrary.Provider.Bilibili.Protobuf;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.Provider;

namespace PeldeRen.Tests.ClientLibrary
{
    /// <summary>
    /// Each provider runs search, sub-results and comments against a loopback listener that
    /// stands for its sites (HttpClientFactory.SiteAddresses, Bilibili's CasEndPoint).
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Builds a Loopback that answers with the given function and registers its address for
        /// every host in the static SiteAddresses table. The function receives the request line
        /// (method and path) and the request body, and returns a string, bytes or null. The caller
        /// owns the returned loopback, and the tests dispose it with using var.
        /// </summary>
        private static Loopback Site(Func<string, string, object> answer, params string[] hosts)
        {
            var loopback = new Loopback(answer);
            // A later call overwrites a host's entry, so each test reaches its own listener even
            // for hosts that an earlier test mapped.
            foreach (var host in hosts) HttpClientFactory.SiteAddresses[host] = loopback.Address;
            return loopback;
        }

        /// <summary>
        /// Returns the provider the factory picks for the address, or null when none matches, as
        /// the last theory case expects.
        /// </summary>
        private static ICommentProvider For(string url) => CommentProviderFactory.GetProviderFromUrl(url);

        [Fact]
        public async Task Bilibili()
        {
            // The first element is Mode 5 at Progress 1500. The second is Mode 1 with Pool 1, and
            // the asserts below expect it to come out as Bottom rather than Normal.
            var comments = new DmSegMobileReply { Elems = { new DanmakuElem { Id = 1, Progress = 1500, Mode = 5, Content = "top" }, new DanmakuElem { Id = 2, Progress = 2000, Mode = 1, Pool = 1, Content = "pool" } } };
            var segment = new MemoryStream();
            // Serialised with protobuf-net, and the bytes become the body of the first segment
            // reply.
            ProtoBuf.Serializer.Serialize(segment, comments);
            // The view stub is keyed on aid 170001, and its cid 77 is the oid that the segment
            // stubs expect. Segment 1 returns the two comments and segment 2 an empty body, which
            // gives a segment loop an end. The ep12 page carries the same cid 77 in its script
            // state.
            using var site = Site((request, body) =>
                request.Contains("/search/all/v2?keyword=K%20O") ? "{\"result\":{\"bangumi\":[{\"title\":\"KO\",\"typeurl\":\"https://www.bilibili.com/bangumi/media/ss33/\",\"cover\":\"//i0/a.jpg\",\"danmaku_count\":9}]}}"
                : request.StartsWith("GET /jsonp/seasoninfo/33") ? "{\"result\":{\"main_section\":{\"episodes\":[{\"title\":\"1\",\"long_title\":\"One\",\"bvid\":\"BV17x411w7KC\"}]}}}"
                : request == "GET /x/web-interface/view?aid=170001&page=1" ? "{\"cid\":\"77\",\"pages\":1,\"title\":\"One\"}"
                : request.Contains("seg.so?type=1&oid=77&segment_index=1") ? segment.ToArray()
                : request.Contains("seg.so?type=1&oid=77&segment_index=2") ? new byte[0]
                : request == "GET /video/ep12" ? "<script>window.__INITIAL_STATE__={\"epInfo\":{\"id\":12,\"aid\":5,\"cid\":77,\"i\":0}};</script>"
                : null, "bangumi.bilibili.com", "api.bilibili.com", "www.bilibili.com");
            // Set after the loopback exists because it needs the loopback's address. It is
            // process-wide configuration, so the finally block below clears it even when an assert
            // fails.
            ClientConfiguration.Current.CasEndPoint = site.Address;
            try
            {
                var provider = For("https://www.bilibili.com/video/BV17x411w7KC");
                // The search stub only answers when the query holds keyword=K%20O. The test
                // therefore passes only if the trailing season word is dropped and the space is
                // percent-encoded.
                var found = await provider.Search(new SearchConditions { Keyword = "K O 第二季" });
                // The cover is given as "//i0/a.jpg", and the result is expected to carry it with
                // "http:" in front.
                Assert.Equal("http://i0/a.jpg", found.Single().ImageUrl);
                // The result's typeurl ends in ss33, which leads to the seasoninfo/33 stub, and
                // the episode's bvid becomes its video address.
                var episodes = await provider.GetSubResults(found.Single());
                Assert.Equal("https://www.bilibili.com/video/BV17x411w7KC", episodes.Single().Url);
                // Sorted by ID so the asserts do not depend on the order in which the provider
                // returns items.
                var items = (await provider.GetComments(episodes.Single().Url)).OrderBy(i => i.ID).ToList();
                Assert.Equal(new[] { "top", "pool" }, items.Select(i => i.Message));
                Assert.Equal("Top,Bottom", string.Join(",", items.Select(i => i.Mode)));
                // A Progress of 1500 milliseconds becomes a Time of 1.5 seconds.
                Assert.Equal(1.5f, items[0].Time);
                // An episode address finds its comments through the page's episode number.
                Assert.Equal(2, (await provider.GetComments("https://www.bilibili.com/video/ep12")).Count);
                // Different BV ids must give different hashes.
                Assert.NotEqual(provider.GetHash("https://www.bilibili.com/video/BV1Q541167Qg"), provider.GetHash("https://www.bilibili.com/video/BV1xx411c7mD"));
            }
            finally
            {
                // Cleared so that later tests do not reach a loopback that has already been
                // disposed.
                ClientConfiguration.Current.CasEndPoint = null;
            }
        }

        [Fact]
        public async Task Tucao()
        {
            // The search stub returns markup without a result block for keyword "none", and one
            // result otherwise. playurl for id 4012345 lists two items, which become two parts.
            // playurl_n answers any request holding time=4012345 with two comments: the first has
            // mode 5 and time 1.5, the second has mode 1.
            using var site = Site((request, body) =>
                request.StartsWith("GET /index.php?m=search") && request.EndsWith("keyword=none") ? "<p>none</p>"
                : request.StartsWith("GET /index.php?m=search") ? "<div class='searchresult'><ul><li><div class='lazyload'><img data-original='http://img/a.jpg'/></div><div class='title'><a href='https://www.tucao.tv/play/h4012345/'>Title</a><p>sub</p></div></li></ul></div>"
                : request.StartsWith("GET /api/playurl?") && request.EndsWith("&id=4012345") ? "<videoinfo><result><item>a</item><item>b</item></result></videoinfo>"
                : request.StartsWith("GET /api/playurl_n?") && request.Contains("time=4012345") ? "<i><d p=\"1.5,5,25,255,100\">hello there</d><d p=\"2,1,25,255,100\">one</d></i>"
                : null, "www.tucao.tv", "api.tucao.tv");
            var provider = For("tucao:c4012345p1");
            var found = await provider.Search(new SearchConditions { Keyword = "t" });
            Assert.Equal("https://www.tucao.tv/play/h4012345/", found.Single().Url);
            // Markup with no searchresult block gives an empty list rather than an error.
            Assert.Empty(await provider.Search(new SearchConditions { Keyword = "none" }));
            var parts = await provider.GetSubResults(found.Single());
            // The second of the two items becomes part 2, whose address appends "p2" to the play
            // address.
            Assert.Equal("https://www.tucao.tv/play/h4012345/p2", parts[1].Url);
            // The comment stub does not look at the part number, so both comments come back, in
            // the order they appear in the XML.
            var items = await provider.GetComments(parts[1].Url);
            // Mode 5 is read as Top and mode 1 as Normal.
            Assert.Equal("Top,Normal", string.Join(",", items.Select(i => i.Mode)));
            Assert.Equal("one", items[1].Message);
            // Traced: the "c" before the number is dropped and "p2" becomes "p1".
            Assert.Equal("tucao:12345p1", provider.GetHash("tucao:c12345p2"));
        }

        [Fact]
        public async Task Fentaro()
        {
            // The search reply has text before its JSON and ";" after it, so the JSON has to be
            // found inside the page. The "ai" entry is expected first with a bracketed label
            // added. The list entry in channel 1 is kept, and the untitled one in channel 63 is
            // not among the results. Only the list POST that carries vid=72 and position=0 returns
            // a comment; every other list POST gets an empty list.
            using var site = Site((request, body) =>
                request.StartsWith("GET /search?keyword=k") ? "看全部相关视频{\"success\":true,\"data\":{\"page\":{\"ai\":[{\"contentId\":\"5\",\"title\":\"A\",\"views\":4,\"videoIds\":[\"71\",\"72\"],\"groupIds\":[\"8\",\"8\"],\"episodeName\":[\"e1\",\"e2\"]}],\"list\":[{\"contentId\":\"6\",\"title\":\"B\",\"parentChannelId\":1},{\"contentId\":\"7\",\"parentChannelId\":63}]}}};"
                : request == "GET /v/ac6" ? "<script>window.videoInfo ={\"id\":6,\"videoList\":[{\"index\":0,\"id\":71},{\"index\":1,\"id\":72}]};</script>"
                : request == "GET /v/ac6_2_72" ? "<script>\nwindow.videoInfo = {\"currentVideoInfo\":\n{\"id\":\"72\"}};\n</script>"
                : request.StartsWith("POST /rest/pc-direct/new-danmaku/list") && body.Contains("vid=72") && body.Contains("position=0&") ? "{\"danmakus\":[{\"danmakuType\":0,\"danmakuId\":3,\"mode\":4,\"position\":12500,\"body\":\"hi\",\"userId\":9}]}"
                : request.StartsWith("POST /rest/pc-direct/new-danmaku/list") ? "{\"danmakus\":[]}"
                : null, "www.fentaro.cn");
            var provider = For("https://www.fentaro.cn/v/ac5");
            var found = await provider.Search(new SearchConditions { Keyword = "k" });
            // The ai entry comes first with its label prefixed, followed by the channel 1 entry.
            Assert.Equal(new[] { "【番剧】A", "B" }, found.Select(f => f.Title));
            var episodes = await provider.GetSubResults(found[0]);
            // Traced from the ai entry: contentId 5, groupIds[1] 8 and videoIds[1] 72 give
            // aa5_8_72 under the http bangumi path.
            Assert.Equal("http://www.fentaro.cn/bangumi/aa5_8_72", episodes[1].Url);
            var parts = await provider.GetSubResults(found[1]);
            // Traced from /v/ac6: contentId 6, the entry at index 1 (part 2) and its id 72 give
            // "fentaro_6_2_72".
            Assert.Equal("fentaro_6_2_72", provider.GetHash(parts[1].Url));
            // The /v/ac6_2_72 page spreads currentVideoInfo over several lines, and the id 72 read
            // from it is the vid posted to the list endpoint.
            var items = await provider.GetComments(parts[1].Url);
            // A position of 12500 milliseconds becomes 12.5 seconds, and mode 4 is read as Bottom.
            Assert.Equal(12.5f, items.Single().Time);
            Assert.Equal(TextMode.Bottom, items.Single().Mode);
            // Counts every POST the loopback recorded; all four go to the list endpoint, and only
            // the one at position 0 returns a comment.
            Assert.Equal(4, site.Requests.Count(r => r.StartsWith("POST")));
        }

        [Fact]
        public async Task Bahamut()
        {
            // Its search converts the keyword through Windows (StrConv), which Mono lacks.
            using var site = Site((request, body) =>
                request == "POST /ajax/danmuGet.php" && body == "sn=123" ? "[{\"text\":\"hi\",\"color\":\"#FF0000\",\"size\":1,\"time\":15,\"sn\":7,\"userid\":\"u\"}]"
                : null, "ani.gamer.com.tw");
            var provider = For("https://ani.gamer.com.tw/animeVideo.php?sn=123");
            // An animeRef address does not produce sub-results: the test expects
            // OpenBrowserException instead.
            await Assert.ThrowsAsync<OpenBrowserException>(() => provider.GetSubResults(new SearchResult { Url = "https://ani.gamer.com.tw/animeRef.php?sn=1" }));
            // The stub only answers a POST whose body is exactly "sn=123", the sn taken from the
            // address's query.
            var item = (await provider.GetComments("https://ani.gamer.com.tw/animeVideo.php?sn=123")).Single();
            Assert.Equal(0xFF0000, item.Color);
            // The site's time of 15 becomes 1.5, and "#FF0000" becomes the integer 0xFF0000.
            Assert.Equal(1.5f, item.Time);
            Assert.Equal(7, item.ID);
        }

        [Fact]
        public async Task FiveDm()
        {
            // The page's script gives cid 987, and the comment request is expected under a path
            // that starts with a double slash, with aid=1 and cid "987-0-0". The second data row
            // has a single field and is not among the results. The message " hi " is expected
            // trimmed, and mode "5" is read as Top.
            using var site = Site((request, body) =>
                request == "GET /video/42" ? "<script>player('cid=987')</script>"
                : request.StartsWith("GET //api/dm.asp?aid=1&cid=987-0-0") ? "{\"data\":[[\"1.5\",\"5\",\"#ff0000\",\"0\",\" hi \",\"f\",\"x\",\"y\"],[\"2\"]]}"
                : null, "www.5dm.tv", "api.5dm.tv");
            var provider = For("http://www.5dm.tv/video/42");
            var item = (await provider.GetComments("http://www.5dm.tv/video/42")).Single();
            Assert.Equal("hi", item.Message);
            Assert.Equal(TextMode.Top, item.Mode);
            Assert.Equal("From-5dm:guest", item.UserID);
            // Built from the video number 42 and the site's domain without the www prefix.
            Assert.Equal("_5dm_ep_42_5dm.tv", provider.GetHash("http://www.5dm.tv/video/42"));
        }

        [Fact]
        public async Task OmoFun()
        {
            // The first row has mode "1" and an empty user field, and the second has mode "U" and
            // user "u". The asserts expect Top then Bottom, with a fixed placeholder id where the
            // user field is empty.
            using var site = Site((request, body) =>
                request == "GET /vod/abc/1" ? "{\"danmuku\":[[\"1.5\",\"1\",\"#fff\",\"x\",\"hi\",\"\",\"a\",\"b\"],[\"2\",\"U\",\"#fff\",\"x\",\"lo\",\"u\",\"a\",\"b\"]]}"
                : null, "omofun.tv");
            var provider = For("https://omofun.tv/vod/abc/1");
            var items = await provider.GetComments("https://omofun.tv/vod/abc/1");
            Assert.Equal("Top,Bottom", string.Join(",", items.Select(i => i.Mode)));
            Assert.Equal("[O]未知用户", items[0].UserID);
        }

        [Fact]
        public async Task Iqiyi()
        {
            // Builds one page of comments as XML deflated with SharpZipLib. Disposing the deflater
            // finishes the compressed data, and MemoryStream.ToArray still works once the stream
            // is closed.
            byte[] Page(string message)
            {
                var output = new MemoryStream();
                using (var deflater = new DeflaterOutputStream(output))
                {
                    var xml = Encoding.UTF8.GetBytes("<danmu><bulletInfo><content>" + message + "</content><showTime>5</showTime><id>11</id><userInfo><uid>9</uid></userInfo></bulletInfo></danmu>");
                    deflater.Write(xml, 0, xml.Length);
                }
                return output.ToArray();
            }
            // The /video/123/ page yields tvId 123456, which the baseinfo and bullet stubs are
            // keyed on. The bullet host is also mapped to the loopback, and pages 1 and 2 each
            // hold one comment.
            using var site = Site((request, body) =>
                request == "GET /video/123/" ? "var a = {tvId=123456};"
                : request == "GET /video/video/baseinfo/123456" ? "{\"data\":{\"plg\":400,\"albumId\":1,\"cid\":2}}"
                : request.StartsWith("GET /bullet/34/56/123456_1.z") ? Page("one")
                : request.StartsWith("GET /bullet/34/56/123456_2.z") ? Page("two")
                : null, "pcw-api.iqiyi.com", "comments.iqiyi.example");
            var provider = For("https://pcw-api.iqiyi.com/video/123/");
            var items = await provider.GetComments("https://pcw-api.iqiyi.com/video/123/");
            // Sorted because the two pages may be merged in either order.
            Assert.Equal(new[] { "one", "two" }, items.Select(i => i.Message).OrderBy(m => m));
            // The site gives no mode, colour or size: each comment is the plain kind the overlay draws.
            Assert.All(items, i => Assert.Equal((TextMode.Normal, 0xFFFFFF, 25), (i.Mode, i.Color, i.Size)));
        }

        [Fact]
        public async Task NicoReadsChatPacket()
        {
            var path = Path.GetTempFileName();
            // vpos 150 is expected as 1.5 seconds and as Top. The second chat, whose text starts
            // with "/", is not among the results.
            File.WriteAllText(path, "<packet><chat vpos=\"150\" user_id=\"u\" premium=\"3\">hi</chat><chat vpos=\"1\">/cmd</chat></packet>");
            // Taken from the full provider list by its type name rather than through an address.
            var provider = CommentProviderFactory.GetAllProviders().Single(p => p.GetType().Name == "NicoProvider");
            var item = (await provider.GetComments(path)).Single();
            Assert.Equal(TextMode.Top, item.Mode);
            Assert.Equal(1.5f, item.Time);
        }

        [Fact]
        public async Task LocalReadsBothCommentLayoutsAndLargeFiles()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<i><d p=\"1.5,1,25,16777215,1600000000,0,abc,123\">hello\u0001</d><d p=\"2,5,25,255,1600000001\">top</d><d p=\"3,4\">bad</d></i>");
            var provider = For(path);
            // Read through ParseLocalFile; the large file below goes through GetComments instead.
            var items = await ((ILocalCommentFileProvider)provider).ParseLocalFile(path);
            Assert.Equal("Normal,Top", string.Join(",", items.Select(i => i.Mode)));
            Assert.Equal(new[] { "Uabc", "U1600000001" }, items.Select(i => i.UserID));
            Assert.Equal("hello ", items[0].Message);

            var large = new StringBuilder("<i>");
            // 60000 one-line comments, each with mode 4, which must all come back and be read as
            // Bottom.
            for (int i = 0; i < 60000; i++) large.Append("<d p=\"1,4,25,0,1600000000,0,u,").Append(i).Append("\">a comment of some length</d>\n");
            File.WriteAllText(path, large.Append("</i>").ToString());
            items = await provider.GetComments(path);
            Assert.Equal(60000, items.Count);
            Assert.Equal(TextMode.Bottom, items[0].Mode);
        }

        [Theory]
        [InlineData("https://www.bilibili.com/video/BV17x411w7KC", "Bilibili弹幕网")]
        [InlineData("https://ani.gamer.com.tw/animeVideo.php?sn=123", "巴哈姆特动画疯")]
        [InlineData("https://pcw-api.iqiyi.com/video/123/", "爱奇艺")]
        [InlineData("https://example.org/video/1", null)]
        public void FactoryFindsTheProviderForAnAddress(string url, string displayName)
        {
            Assert.Equal(displayName, For(url)?.DisplayName);
            // With the provider's own display name upper-cased in the second argument, the factory
            // returns null. The listed names are therefore passed over without regard to case, and
            // the unknown address, given "", stays null.
            Assert.Null(CommentProviderFactory.GetProviderFromUrl(url, new[] { displayName ?? "" }.Select(n => n.ToUpperInvariant())));
        }
    }
}
