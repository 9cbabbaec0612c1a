/*
 * Serves a stream as an HTTP response that honours a single byte-range request. The constructor
 * opens the stream once, sets the length and range headers, and picks the status: 200 for the
 * whole stream, 206 for a valid range, 416 for an invalid one. The body is a delegate from
 * CopyByteRange that reads the same stream later, when the response is written. The delegate
 * copies everything as is or seeks and copies only the requested bytes. Dispose closes the stream.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public class PartialContentResponse : Response
    {
        /// <summary>
        /// Opened once in the constructor and read by the body delegate afterwards, so the response
        /// owns it and closes it in Dispose.
        /// </summary>
        private readonly Stream _source;
        private readonly long _totalLength;
        private readonly long _rangeStart;
        private readonly long _rangeEnd;

        public PartialContentResponse(Func<Stream> source, string contentType, NancyContext context,
            bool forceDownload = false, string fileName = null)
        {
            // A forced download needs a name for the Content-Disposition header, so a missing one
            // fails before the stream is opened.
            if (forceDownload && (fileName == null))
            {
                throw new ArgumentNullException("fileName", "fileName must be set when forceDownload is true");
            }
            ContentType = contentType;
            StatusCode = HttpStatusCode.OK;
            _source = source();
            _totalLength = _source.Length;
            // The full length is set first; a satisfiable range overwrites it below.
            Headers["Content-Length"] = _totalLength.ToString(CultureInfo.InvariantCulture);
            Headers["Accept-Ranges"] = "bytes";
            if (forceDownload)
            {
                Headers["Content-Disposition"] = "attachment; filename=" + fileName;
            }
            var rangeHeader = context.Request.Headers["Range"].FirstOrDefault();
            if (!string.IsNullOrEmpty(rangeHeader) && rangeHeader.Contains("bytes"))
            {
                // "bytes=100-199" splits to ["100","199"], giving start 100 and end 199;
                // "bytes=100-" leaves the end empty, so the range runs to the last byte.
                var range = rangeHeader.Split('=')[1].Split('-');
                _rangeStart = long.Parse(range[0]);
                _rangeEnd = range.Length == 2 && !string.IsNullOrEmpty(range[1])
                    ? long.Parse(range[1])
                    : _totalLength - 1;

                // A negative start or an end past the last byte gives 416 with an empty body and
                // no Content-Range header.
                if (_rangeStart < 0 || _rangeEnd > _totalLength - 1)
                {
                    StatusCode = HttpStatusCode.RequestedRangeNotSatisfiable;
                    Contents = GetStringContents(string.Empty);
                    return;
                }
                Headers["Content-Range"] = $"bytes {_rangeStart}-{_rangeEnd}/{_totalLength}";
                // The range is inclusive at both ends, so 100-199 sends 100 bytes.
                Headers["Content-Length"] = (_rangeEnd - _rangeStart + 1).ToString(CultureInfo.InvariantCulture);
                StatusCode = HttpStatusCode.PartialContent;
                Contents = CopyByteRange(source);
            }
            else
            {
                _rangeStart = 0;
                _rangeEnd = _totalLength - 1;

                Contents = CopyByteRange(source);
            }
        }

        public override void Dispose()
        {
            _source?.Dispose();
        }

        private Action<Stream> CopyByteRange(Func<Stream> source)
        {
            return SourceStream =>
            {
                // A range covering the whole stream is copied straight through without seeking.
                if (_rangeStart == 0 && _rangeEnd == _totalLength - 1)
                {
                    _source.CopyTo(SourceStream);
                    return;
                }

                if (!_source.CanSeek)
                {
                    throw new InvalidOperationException("Source stream needs to support seek");
                }

                var length = (_rangeEnd - _rangeStart) + 1;
                var buffer = new byte[256 * 1024];
                _source.Seek(_rangeStart, SeekOrigin.Begin);
                var remaining = length;
                while (remaining > 0)
                {
                    // Each read asks for at most one 256 KiB buffer, or for fewer bytes on the
                    // last chunk, and remaining drops by the count actually read.
                    var count = remaining > buffer.Length
                        ? _source.Read(buffer, 0, buffer.Length)
                        : _source.Read(buffer, 0, (int) Math.Min(remaining, int.MaxValue));
                    try
                    {
                        SourceStream.Write(buffer, 0, count);
                        SourceStream.Flush();
                        remaining -= count;
                    }
                    catch (Exception e)
                    {
                        // A write that fails with exactly this message ends the copy quietly; any
                        // other error is rethrown.
                        if (e.Message == "已关闭用于写入的 Stream。") return;
                        throw;
                    }
                }
            };
        }
    }
}
