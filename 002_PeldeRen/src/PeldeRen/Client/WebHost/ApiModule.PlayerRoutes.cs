/*
 * Exposes player functions over HTTP: a GET route returns the library's video files as JSON, and a
 * POST route turns a posted method name into a player control event queued on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Nancy;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Nancy.Responses;
using Torlatro.Injection;
using Torlatro.EventService;
using PeldeRen.Client.Player;
using Zensatec.ClientModel;
using App.UiDispatch;
namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        private void AddPlayerRoutes()
        {
            Get["/video/list", true] = async (parameters, ct) =>
            {
                ILibraryManager library = InjectionContext.Default.GetObject<ILibraryManager>();
                // The library is initialized before VideoFiles is read, so the list comes from a
                // library that has finished setting up.
                await library.Initialize();
                return this.Response
                  .AsJson(library.VideoFiles.ToArray(), HttpStatusCode.OK);
            };

            Post["/api/{method}", true] = async (parameters, ct) =>
            {
                string method = parameters.method;
                // The dispatch does not wait for the event, so the response does not depend on it.
                // A method name matching none of the five checks enqueues nothing.
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
                {
                    if (method == "previous") await EventHub.Enqueue("PlayerControl", PlayerControlEvent.GoPrevious, null);
                    if (method == "next") await EventHub.Enqueue("PlayerControl", PlayerControlEvent.GoNext, null);
                    if (method == "play") await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Play, null);
                    if (method == "pause") await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Pause, null);
                    if (method == "stop") await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Stop, null);
                }), DispatcherPriority.Normal);
                // 200 is returned at once, even for unknown methods, so it does not confirm that
                // the player acted.
                return 200;
            };

        }
    }
}
