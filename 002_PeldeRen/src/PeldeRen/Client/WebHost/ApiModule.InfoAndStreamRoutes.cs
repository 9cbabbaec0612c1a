/*
 * Registers three GET routes in the module constructor. One reports the item now playing as JSON.
 * The other two find a library video by hash and either send the whole file or stream it through a
 * partial-content response. The current-item route copies app state on the UI thread. The file
 * routes initialize the library manager before each lookup and answer 404 when no file matches.
 */
using System;
using System.IO;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.ClientModel;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        public ApiModule()
        {
            Get("/Current", async _ =>
            {
                var context = InjectionContext.Default.GetObject<IContext>();
                CurrentVideoInfo info=null;
                // The fields are copied inside this UI-thread callback. info stays null when
                // nothing is playing or the playing value is null.
                DispatcherHelpers.DispatcherInvoker.InvokeOnUiThread(new Action(() =>
                {
                    if (context.CurrentAppContext?.CurrentPlaying==null||context.CurrentAppContext?.CurrentPlaying.Value==null)
                    {
                        info=null;
                    }
                    else
                    {
                        info=new CurrentVideoInfo()
                        {
                            Path = context.CurrentAppContext.CurrentPlaying.Value.Path,
                            Hash = context.CurrentAppContext.CurrentPlaying.Value.Hash,
                            Episode = context.CurrentAppContext.CurrentPlaying.Value.Episode,
                            InternalPlayingTime = context.CurrentAppContext.CurrentPlaying.Value.InternalPlayingTime,
                            RecoverFrom = context.CurrentAppContext.CurrentPlaying.Value.RecoverFrom,
                            VideoTime = context.CurrentAppContext.CurrentPlaying.Value.VideoTime
                        };} 
                }), DispatcherPriority.Normal);
                return this.Response.AsJson(info);
            });

            Get("/Info/{hash}", async p =>
            {
                var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                // Initialize is awaited on every request, before the hash lookup.
                await libraryManager.Initialize();
                string hash = p.hash;
                var file = await libraryManager.FindVideoFileByHash(hash);
                if (file == null) return 404;
                return Response.AsFile(file.Path);
            });
            Get("/Live/{hash}", async p =>
            {
                var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                await libraryManager.Initialize();
                string hash = p.hash;
                var file = await libraryManager.FindVideoFileByHash(hash);
                if (file == null) return 404;
                // The stream is handed over as a factory, so the file opens only when the response
                // invokes it. FileShare.Read lets other readers keep the file open. The MIME type
                // comes from the file's extension.
                return new PartialContentResponse(() => new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.Read),
                    GetMimeType(Path.GetExtension(file.Path)), Context);

            });
        }


    }
}
