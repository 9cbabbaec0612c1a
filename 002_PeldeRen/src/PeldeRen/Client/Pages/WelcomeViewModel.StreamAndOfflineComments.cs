/*
 * Plays a stream through the injected local HTTP video server and sends or discards cached offline
 * comments; when the wait dialog or file load fails, the stream is cancelled.
 */
using System.Threading.Tasks;
using Zensatec.Download;
using FirstFloor.ModernUI;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        private async Task LoadVideo(IStreamer streamer)
        {
            var waitForStartWindow = new Torlatro.DownloadCenter.WaitingForStartWindow(streamer);
            waitForStartWindow.ShowDialogEx();
            // A failed wait dialog or a false result from LoadFile both fall through to
            // RequestCancel.
            if (waitForStartWindow.IsSuccessed)
            {
                IHttpVideoServer server = InjectionContext.GetObject<IHttpVideoServer>();
                // The previous stream is stopped before the server is initialized with the new
                // one.
                server.StopCurrent();
                server.Initialize(streamer);

                // The URL is the server base, a fixed path segment, then the streamer hash.
                string url = server.Url + "/dSaAwOx6nbCY2Oty7i9dWYT79dFpTWh3ZOPYLT8VL2gExDPouC44n7sWhl8ln8RbzUb92PexT3UKCHiKNI4uXui4gLHAi188TY34wsuw67gB/" + streamer.Hash;

                Logger.Info("[Player]Open File From File in Explorer:" + url);
                if (await this.FrameHelperManager.LoadFile(url))
                    return;
            }

            streamer.RequestCancel();
        }

        private async void SendOfflineDanmaku()
        {
            IsSendingComment = true;
            // HasOfflineComment is cleared only after the cached comments have been sent.
            await CommentManager.SendCommentsInCache(ChooseMatch);
            IsSendingComment = false;
            HasOfflineComment = false;
        }

        private async void CleanCommentCache()
        {
            // Both flags are reset before the cache removal is awaited.
            IsSendingComment = false;
            HasOfflineComment = false;
            await this.SendCommentCacheAccessor.RemoveSendCommentCache(null);
        }
    }
}
