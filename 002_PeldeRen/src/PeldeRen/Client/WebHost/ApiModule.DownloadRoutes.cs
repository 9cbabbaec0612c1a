/*
 * Exposes two asynchronous GET routes. One queues a download from a magnet link and returns the
 * created task as JSON. The other finds a library video by hash and returns its comments as XML.
 * Services come from the default injection context on each request.
 */
using PeldeRen.Client.Model.Utility;
using Torlatro.DownloadCenter;
using Torlatro.Injection;
using Nancy;
using System;
using System.Collections.Generic;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Torlatro.DmEngine;
using System.IO;
using DanmakuXmlExport;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        private void AddDownloadRoutes()
        {
            Get["/api/download/download/byMagnet", true] = async (x, ct) =>
            {
                var provider = InjectionContext.Default.GetObject<DownloadCenterViewModel>();
                // The save path falls back to the user's Videos folder when no download directory
                // is configured.
                var @event = new AddDownloadTaskEvent()
                {
                    MagnetUrl = Request.Query["magnetUrl"],
                    SavePath = Zensatec.Configuration.GlobalConfig.Connection.Config.DownloadSaveDirectory
                               ?? Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                };
                await provider.AddDownloadTask(@event);

                // This is read after AddDownloadTask completes, so it reflects what that call set
                // on the event.
                return Response.AsJson(@event.CreatedTaskItem);
            };

            Get["/api/library/preloadComments", true] = async (x, ct) =>
            {
                // The query value named path is treated as a file hash.
                string fileHash = Request.Query.path;

                ILibraryManager libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                // The library is initialized on every request, before the hash lookup.
                await libraryManager.Initialize();

                VideoFile pFile = await libraryManager.FindVideoFileByHash(fileHash);
                if (pFile != null)
                {
                    List<DmItem> comments = await InjectionContext.Default.GetObject<ILoadManager>().LoadCommentsAsync(pFile.Path, new MatchContext(), true);

                    return Response.AsXml(DanmakuXmlWriter.ToDocument(comments, 10000));
                }

                // An unknown hash returns a bare 404 status.
                return 404;
            };
        }
    }
}
