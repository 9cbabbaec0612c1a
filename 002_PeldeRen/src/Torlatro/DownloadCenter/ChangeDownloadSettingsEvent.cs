/*
 * An event that carries new upload and download speed limits and names itself by its class name.
 */
using Torlatro.EventService;

namespace Torlatro.DownloadCenter
{
    public class ChangeDownloadSettingsEvent : EventBase
    {
        public override string Identify => nameof(ChangeDownloadSettingsEvent);

        public int UploadSpeedLimit { get; set; }

        public int DownloadSpeedLimit { get; set; }
    }
}
