using System.IO;

namespace Telemetry
{
    /// <summary>
    /// Telemetry waiting for upload; nothing in the tree records any, so the stream stays empty.
    /// </summary>
    internal class TelemetryStorage
    {
        private readonly MemoryStream data = new MemoryStream();

        public Stream OpenTelemetryStream()
        {
            lock (data)
            {
                return data.Length == 0 ? null : new MemoryStream(data.ToArray());
            }
        }

        public void Reset()
        {
            lock (data)
            {
                data.SetLength(0);
            }
        }
    }
}
