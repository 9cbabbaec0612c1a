/*
 * Looks up a video file by the request's path in the library, answers 404 if none is found, and
 * otherwise queues a load event for it on the UI thread and answers 200. AsyncHelper carries the
 * found file into the UI-thread callback.
 */
using App.UiDispatch;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Nancy;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        private sealed partial class AsyncHelper
        {
            /// <summary>
            /// Set by GetVideoInfo before LoadAsync is scheduled, since LoadAsync reads its Path.
            /// </summary>
            internal VideoFile file;

            internal async void LoadAsync()
            {
                // The event carries a one-element path array under the IDENTIFY key.
                await EventHub.Enqueue<LoadEvent>(LoadEvent.IDENTIFY, new LoadEvent(new[] { file.Path }), null);
            }
        }

        private sealed partial class PlayerControl
        {
            public string method;
        }

        private static async Task<dynamic> GetVideoInfo(dynamic parameters)
        {
            var helper = new AsyncHelper();
            var library = InjectionContext.Default.GetObject<ILibraryManager>();
            // Initialize is awaited before FindVideoFileByPath so the lookup runs against a ready
            // library.
            await library.Initialize();
            helper.file = await library.FindVideoFileByPath(parameters.path);
            if (helper.file == null)
                return 404;
            // The 200 is returned without waiting, so the load runs later on the UI thread.
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(helper.LoadAsync), DispatcherPriority.Normal);
            return 200;
        }
    }
}
