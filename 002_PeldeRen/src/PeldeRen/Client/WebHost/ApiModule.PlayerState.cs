/*
 * Request handlers that seek the player and return the playlist, danmaku items and download tasks,
 * resolving each service from InjectionContext.Default per call; seeking is queued on the UI
 * thread through EventHub.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.ClientModel;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        private async Task<object> SetMillisecond(dynamic o)
        {
            long millisecond = o.millisecond;
            // A missing PlayerKernel counts as not seekable; either way the handler answers 200
            // without waiting for the queued seek.
            if (InjectionContext.Default.GetObject<IContext>().PlayerKernel?.Seekable ?? false)
            {
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
                {
                    // The event takes seconds, so 2500 ms becomes 2.5f.
                    await EventHub.Enqueue(Events.SetPlayerPosition, millisecond / 1000f);
                }), DispatcherPriority.Normal);
            }
            return 200;
        }

        private async Task<object> GetDanmakuCollection()
        {
            var context = InjectionContext.Default.GetObject<IContext>();
            // With no VisualItemCollection the whole chain yields null, which goes to AsXml.
            return Response.AsXml(context.VisualItemCollection?.VisualDmItems.ToList());
        }

        private async Task<object> GetCurrentPlayList()
        {
            var playList = InjectionContext.Default.GetObject<IPlayListManager>();
            return Response.AsJson(playList.PlayList.ToArray());
        }

        private async Task<object> GetDownloadTasks()
        {
            var dlcViewModel = InjectionContext.Default.GetObject<DownloadCenterViewModel>();
            // Refreshing first makes the returned snapshot carry current task statuses.
            dlcViewModel.RefreshAllTasksStatus(null);

            return Response.AsJson(dlcViewModel.AllTasks.ToArray());
        }
    }
}
