/*
 * Handles a request to open a library video by id. The injected library manager looks the file up.
 * When it is found, an identify load event carrying its path is posted to the UI thread and the
 * request answers 200; otherwise it answers 404.
 */
using System;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using PeldeRen.Client.Model;
using Microsoft.Win32;
using FirstFloor.ModernUI.Presentation;
using Nancy;
using Nancy.Extensions;
using System.Windows.Threading;
using Torlatro.Injection;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using Nancy.Responses;
using Torlatro.EventService.Event;
using Torlatro.EventService;
using Zensatec.ClientModel;
using System.IO.Compression;
using Zensatec.ClientModel.Cache;
using App.UiDispatch;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        /// <summary>
        /// The id comes from the route parameters, and Nancy turns the returned integer into the
        /// response status code.
        /// </summary>
        private async Task<dynamic> OpenLibraryFileAsync(dynamic parameters, CancellationToken token)
        {
            var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            // Initialize is awaited before the lookup so the library is ready for
            // FindVideoFileById.
            await libraryManager.Initialize();
            VideoFile file = await libraryManager.FindVideoFileById(parameters.id);
            if (file != null)
            {
                // BeginInvoke only schedules the work, so 200 returns before the event is
                // enqueued, and errors inside the async lambda never reach this request.
                DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
                {
                    // The event carries a single path, the one found file.
                    await EventHub.Enqueue<LoadEvent>(LoadEvent.IDENTIFY, new LoadEvent(new string[] { file.Path }), null);
                }), DispatcherPriority.Normal);
                return 200;
            }
            else
            {
                return 404;
            }
        }
    }
}
