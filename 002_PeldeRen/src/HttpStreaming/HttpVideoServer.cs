/*
 * Serves a file that is still being downloaded to a local HTTP client as byte-range responses.
 * Initialize attaches an IStreamer, picks a random localhost port, starts an HttpListener and runs
 * Loop in the background. Loop accepts requests and hands each one to Process on its own task.
 * Process reads the start offset from the Range header, tells the streamer where to fetch from,
 * then copies the file from that offset in 1 MiB chunks, sleeping until the streamer reports
 * enough downloaded bytes. StopCurrent flags the loop to end, cancels and clears the streamer and
 * stops the listener, after which Initialize can be called again.
 */
using Zensatec.Download;
using Torlatro.Log;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HttpStreaming
{
    class HttpVideoServer : IHttpVideoServer
    {
        private HttpListener listener;
        /// <summary>
        /// Read by Loop on its background task; set by StopCurrent and reset by Initialize.
        /// </summary>
        private bool NeedStop;

        public string Url { get; private set; }
        /// <summary>
        /// Shared by all request tasks; Initialize refuses to start while it is non-null.
        /// </summary>
        private IStreamer CurrentFileStreamer;
        public string FilePath => CurrentFileStreamer?.FilePath;

        /// <summary>
        /// Stopping the listener makes a blocked GetContext in Loop throw, so the loop can re-check
        /// NeedStop.
        /// </summary>
        public void StopCurrent()
        {
            NeedStop = true;
            CurrentFileStreamer?.RequestCancel();
            CurrentFileStreamer = null;
            listener?.Stop();
            Url = null;
        }

        public void Initialize(IStreamer streamer)
        {
            if (CurrentFileStreamer!=null)
            {
                throw new Exception("临时视频服器正在运行");
            }
            CurrentFileStreamer = streamer;
            Url = $"http://localhost:{new Random(Environment.TickCount).Next(10000,50000)}/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            NeedStop = false;
            Logger.Info($"Http视频服务器[{Url}]启动");
            // Loop runs on the thread pool, so Initialize returns as soon as the listener has
            // started.
            Task.Run(Loop);
        }

        /// <summary>
        /// Checked between chunks and in the accept loop, so a cancellation on the streamer ends
        /// both transfers and listening.
        /// </summary>
        private bool NeedCancelOperation => CurrentFileStreamer.IsCancellationRequested;

        private void Process(System.Net.HttpListenerContext context)
        {
            long start;
            string TotalDataRange;
            TotalDataRange = context.Request.Headers["Range"] ?? string.Empty;
            // A missing header becomes an empty string, which GetStart maps to 0, so the whole
            // file is sent.
            start = GetStart(TotalDataRange);
            Console.WriteLine($"Request for data: {start}");
            // A start at or past the end, such as 5000 for a 5000-byte file, cannot be served and
            // gets 416.
            if (start >= CurrentFileStreamer.TotalLength)
            {
                context.Response.StatusCode = 416;
                context.Response.Close();
                return;
            }
            // Tells the streamer which offset the client wants before any waiting on downloaded
            // data.
            CurrentFileStreamer.SetStreamRequest(start);
            context.Response.StatusCode = 206;
            context.Response.ContentType = GetMimeType(CurrentFileStreamer.FilePath);
            // The response always covers the rest of the file from start, and any end offset in
            // the Range header is ignored; for example, start 1000 of 5000 bytes gives length 4000
            // and "bytes 1000-4999/5000".
            context.Response.ContentLength64 = CurrentFileStreamer.TotalLength - start;
            context.Response.AddHeader("Accept-Ranges", "bytes");
            string contentRange = $"bytes {start}-{CurrentFileStreamer.TotalLength - 1}/{CurrentFileStreamer.TotalLength}";
            context.Response.AddHeader("content-range", contentRange);
            Logger.Info($"视频请求范围：{contentRange}");
            // The download target may not exist yet, so this polls every half second until it
            // appears.
            while (!File.Exists(CurrentFileStreamer.FilePath))
            {
                Thread.Sleep(500);
            }
            // FileShare.ReadWrite lets this reader open the file while the downloader is still
            // writing it.
            using (FileStream fileStream = new FileStream(CurrentFileStreamer.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Waits until data at start exists so that the seek does not land on unwritten
                // bytes.
                while (CurrentFileStreamer.GetDownloadedBytes(start) <= 0)
                {
                    Thread.Sleep(500);
                }
                fileStream.Position = start;
                long p = start;

                int count = 0;

                byte[] buffer = new byte[1048576];

                while (p < CurrentFileStreamer.TotalLength && !NeedCancelOperation)
                {
                    long tryed = CurrentFileStreamer.GetDownloadedBytes(p);
                    // Near the end of the file the remaining bytes are fewer than one buffer, so
                    // the loop waits until everything from p has been downloaded. Elsewhere it
                    // waits until at least one full buffer (1048576 bytes) from p is available.
                    if (CurrentFileStreamer.TotalLength - p < buffer.Length)
                    {
                        if (tryed < CurrentFileStreamer.TotalLength - p)
                        {
                            if (NeedCancelOperation)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                continue;
                            }
                        }
                    }
                    else if (tryed < buffer.Length)
                    {
                        if (NeedCancelOperation)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                    }
                    bool successed = true;
                    // A read that throws is retried until one succeeds.
                    while (successed)
                    {
                        try
                        {
                            count = fileStream.Read(buffer, 0, buffer.Length);
                            successed = false;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    // Zero bytes means the read reached the current end of the file.
                    if (count == 0)
                    {
                        Console.WriteLine("No more");
                        break; // EOF
                    }
                    context.Response.OutputStream.Write(buffer, 0, count);
                    context.Response.OutputStream.Flush();
                    // p is the absolute file offset that GetDownloadedBytes checks on the next
                    // pass.
                    p += count;
                }
            }

        }

        private string GetMimeType(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            switch (extension)
            {
                case ".mp4":
                    return "video/mp4";
                case ".ogg":
                    return "video/ogg";
                case ".avi":
                    return "video/x-msvideo";
                case ".mkv":
                    return "video/x-matroska";
                case ".wmv":
                    return "video/x-ms-wmv";
                default:
                    // Unknown extensions fall back to video/mp4.
                    return "video/mp4";
            }
        }

        private long GetStart(string range)
        {
            // Takes the first digits followed by a hyphen, so "bytes=1000-" and "bytes=1000-1999"
            // both give 1000, while "bytes=-500" has no match and gives 0.
            var match = System.Text.RegularExpressions.Regex.Match(range, @"(\d+)-");
            if (match.Success)
            {
                return long.Parse(match.Groups["1"].Value);
            }
            return 0;
        }

        private void Loop()
        {
            while (!NeedStop && !NeedCancelOperation)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    Logger.Info($"收到视频请求[{context.Request.RemoteEndPoint}]");
                    // Each request gets its own task, so a long stream does not block accepting a
                    // new request, for example after a seek.
                    Task.Run(() =>
                    {
                        try
                        {
                            Process(context);
                            context.Response.Close();
                        }
                        catch (Exception e)
                        {
                            Logger.Debug(e, "HttpVideoServer");
                        }
                    });
                }
                catch (HttpListenerException)
                {
                    Logger.Info("HttpVideoServer 服务退出");
                }
            }
            // Reached once NeedStop or a cancellation has been seen.
            listener.Stop();
            Logger.Info("Http视频服务器已停止");
        }
    }
}
