/*
 * Runs HttpVideoServer over real HTTP with HttpClient, serving a temporary .mkv through
 * FileStreamer, a minimal IStreamer. The first test checks range handling: an open range gets 206
 * with Content-Range and the Matroska type, and a start at the file's length gets 416. The second
 * test stands for a download in progress. Length makes the total larger than what is on disk, and
 * GetDownloadedBytes reports only the bytes already written. The test appends the rest only after
 * receiving the first chunk, so the response must wait for those bytes rather than end early. Each
 * test stops the server in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HttpStreaming;
using Xunit;
using Zensatec.Download;

namespace PeldeRen.Tests.Download
{
    public class HttpVideoServerTests : IDisposable
    {
        /// <summary>
        /// The .mkv extension goes with the video/x-matroska type asserted below.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mkv");

        public void Dispose() => File.Delete(file);

        [Fact]
        public async Task ServesTheRequestedRangeOfTheFile()
        {
            File.WriteAllBytes(file, new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            IHttpVideoServer server = new HttpVideoServer();
            server.Initialize(new FileStreamer(file));
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, server.Url + "video");
                    // An open-ended range, "bytes=4-", on a 10-byte file covers bytes 4 to 9.
                    request.Headers.Range = new RangeHeaderValue(4, null);
                    var response = await client.SendAsync(request);
                    Assert.Equal(206, (int)response.StatusCode);
                    Assert.Equal("bytes 4-9/10", response.Content.Headers.ContentRange.ToString());
                    Assert.Equal("video/x-matroska", response.Content.Headers.ContentType.MediaType);
                    Assert.Equal(new byte[] { 4, 5, 6, 7, 8, 9 }, await response.Content.ReadAsByteArrayAsync());

                    request = new HttpRequestMessage(HttpMethod.Get, server.Url + "video");
                    // Byte 10 lies past the last index, 9, so the range cannot be satisfied.
                    request.Headers.Range = new RangeHeaderValue(10, null);
                    Assert.Equal(416, (int)(await client.SendAsync(request)).StatusCode);
                }
            }
            finally
            {
                server.StopCurrent();
            }
        }

        [Fact]
        public async Task WaitsForTheBytesAfterWhatItHasSentToBeDownloaded()
        {
            // A file of two chunks and five bytes, of which the first chunk and five bytes are on disk.
            var content = Enumerable.Range(0, 2 * 1048576 + 5).Select(i => (byte)(i % 251)).ToArray();
            // 1048581 of the 2097157 bytes are on disk.
            File.WriteAllBytes(file, content.Take(1048576 + 5).ToArray());
            // Length makes TotalLength report the full size while the file is still short.
            var streamer = new FileStreamer(file) { Length = content.Length };
            IHttpVideoServer server = new HttpVideoServer();
            server.Initialize(streamer);
            try
            {
                using (var client = new HttpClient())
                {
                    // ResponseHeadersRead lets the body be read as it arrives. Without it,
                    // GetAsync would wait for the whole body, which only arrives after the test
                    // appends the rest below.
                    var response = await client.GetAsync(server.Url + "video", HttpCompletionOption.ResponseHeadersRead);
                    var stream = await response.Content.ReadAsStreamAsync();
                    var received = new MemoryStream();
                    var buffer = new byte[65536];
                    // Reads until at least the first 1048576 bytes are in.
                    while (received.Length < 1048576)
                        received.Write(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length));
                    // The rest arrives once the first chunk has been sent.
                    using (var rest = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        rest.Write(content, 1048576 + 5, 1048576);
                    // Reads to the end of the response, which must now include the appended bytes.
                    await stream.CopyToAsync(received);
                    Assert.Equal(content, received.ToArray());
                }
            }
            finally
            {
                server.StopCurrent();
            }
        }

        /// <summary>
        /// A download whose bytes are on disk up to the file's current end; a finished one when no length is set.
        /// </summary>
        private class FileStreamer : IStreamer
        {
            public FileStreamer(string path) { FilePath = path; }
            public string FilePath { get; }
            public long? Length;
            /// <summary>
            /// The set Length when there is one, otherwise the file's current size.
            /// </summary>
            public long TotalLength => Length ?? new FileInfo(FilePath).Length;
            public string Hash => "0";
            public bool IsCancellationRequested { get; private set; }
            public Task EnsureBeginStatus(Action<int> reportSpeed) => Task.CompletedTask;
            public void SetStreamRequest(long startPosition) { }
            /// <summary>
            /// The bytes on disk after startPosition, never negative. For example, a 1048581-byte
            /// file from position 1048576 gives 5, and from position 2000000 gives 0.
            /// </summary>
            public long GetDownloadedBytes(long startPosition) => Math.Max(0, new FileInfo(FilePath).Length - startPosition);
            /// <summary>
            /// Only sets the flag that IsCancellationRequested reports.
            /// </summary>
            public void RequestCancel() => IsCancellationRequested = true;
        }
    }
}
