/*
 * Downloads a tracker list from the configured URL, writes it to tracker.txt and records the time
 * in the connection config. CanExecute allows a run only when tracker updates are enabled and more
 * than five days have passed since that recorded time. The time is stamped only after the file is
 * written, so a failed download leaves it unchanged and the next check tries again.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Log;

using System;
using System.IO;
using System.Threading.Tasks;

namespace TrackerUpdate
{
    internal class TrackerUpdateCommand : IBackgroundCommand
    {
        public string Name => "UpdateTackerList";

        public async Task Execute(object o)
        {
            // The tick count appended as a query string makes each request URL different, so a
            // cached copy of an earlier list is not returned.
            var content = await HttpClientFactory.Default.GetHttpClient().GetStringAsync(GlobalConfig.Connection.Config.TrackerListUrl + "?" + DateTime.UtcNow.Ticks.ToString());
            // Overwrites any earlier list in the download engine's working folder (Torrent under
            // the working directory), where the engine reads tracker.txt for each new download.
            var trackerFile = Path.Combine(System.Environment.CurrentDirectory, "Torrent", "tracker.txt");
            // Creates the Torrent folder if it is missing, because WriteAllText would fail
            // otherwise.
            Directory.CreateDirectory(Path.GetDirectoryName(trackerFile));
            File.WriteAllText(trackerFile, content);

            GlobalConfig.Connection.Config.LastTrackerUpdateTime = DateTime.Now;
            GlobalConfig.Connection.Save();
        }

        public async Task<bool> CanExecute(object o)
        {
            bool result = false;

            if (GlobalConfig.Connection.Config.EnableTrackerUpdate)
            {
                // Both times are local, matching the stamp Execute writes. A last update six days
                // ago gives true, and exactly five days gives false.
                if ((DateTime.Now - GlobalConfig.Connection.Config.LastTrackerUpdateTime) > TimeSpan.FromDays(5))
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
