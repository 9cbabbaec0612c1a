/*
 * Starts the HTTP video server over a fully written ten-byte file and checks how it answers
 * byte-range requests. A range inside the file must get a partial-content reply with the right
 * range header, media type and bytes. A range that starts past the end must be refused.
 * FileStreamer serves as the IStreamer and reports every byte as already present, so the server
 * never has to wait for data.
 */
using System;
using System.IO;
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
        /// Each test instance gets a fresh .mkv path; xUnit builds a new instance for every test
        /// and calls Dispose after it, which deletes the file.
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
                    // An open-ended range from offset 4 of a 10-byte file covers bytes 4 through
                    // 9, six bytes, which is what the next assertions expect.
                    request.Headers.Range = new RangeHeaderValue(4, null);
                    var response = await client.SendAsync(request);
                    Assert.Equal(206, (int)response.StatusCode);
                    Assert.Equal("bytes 4-9/10", response.Content.Headers.ContentRange.ToString());
                    Assert.Equal("video/x-matroska", response.Content.Headers.ContentType.MediaType);
                    Assert.Equal(new byte[] { 4, 5, 6, 7, 8, 9 }, await response.Content.ReadAsByteArrayAsync());

                    request = new HttpRequestMessage(HttpMethod.Get, server.Url + "video");
                    // Offset 10 equals the file length, so no byte can be served and the server
                    // must answer 416.
                    request.Headers.Range = new RangeHeaderValue(10, null);
                    Assert.Equal(416, (int)(await client.SendAsync(request)).StatusCode);
                }
            }
            finally
            {
                // Stopping the server in finally means a failed assertion cannot leave it running.
                server.StopCurrent();
            }
        }

        /// <summary>
        /// A finished download: every byte is on disk.
        /// </summary>
        private class FileStreamer : IStreamer
        {
            public FileStreamer(string path) { FilePath = path; }
            public string FilePath { get; }
            public long TotalLength => new FileInfo(FilePath).Length;
            public string Hash => "0";
            public bool IsCancellationRequested { get; private set; }
            public Task EnsureBeginStatus(Action<int> reportSpeed) => Task.CompletedTask;
            public void SetStreamRequest(long startPosition) { }
            /// <summary>
            /// Everything from startPosition to the end counts as downloaded: with the 10-byte
            /// file, a start of 4 gives 6.
            /// </summary>
            public long GetDownloadedBytes(long startPosition) => TotalLength - startPosition;
            public void RequestCancel() => IsCancellationRequested = true;
        }
    }
}
