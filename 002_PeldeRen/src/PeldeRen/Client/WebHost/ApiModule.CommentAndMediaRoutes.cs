/*
 * Registers HTTP GET routes in the module's constructor, each resolving services from
 * InjectionContext.Default. Three routes look up a library video by a route value and return 404
 * when it is not found. They return the video's comments as XML, its restored danmaku as XML, or
 * the subtitle files beside it as an XML list.
 */
using System;
using System.IO;
using System.Linq;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.DmEngine;
using Torlatro.Injection;
using log4net;
using Nancy;
using Newtonsoft.Json;
using PeldeRen.Client.Model;
using DanmakuRestoreManager = Zensatec.ClientModel.Helpers.DanmakuRestoreManager;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        public ApiModule()
        {
            Get["/hello", true] = async (o, _) =>
            {
                return "Hello World!";
            };

            Get["/comment/{guid}", true] = async (o, _) =>
            {
                string fileHash = o.guid;
                var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                // The library is initialized before the lookup, as the media route also does.
                await libraryManager.Initialize();
                var file = await libraryManager.FindVideoFileById(fileHash);
                if (file == null)
                {
                    return 404;
                }
                var comments = await InjectionContext.Default.GetObject<ILoadManager>().LoadCommentsAsync(file.Path, new MatchContext(), true);
                var comment = DanmakuXmlWriter.ToDocument(comments, 10000);
                return Response.AsXml(comment);
            };

            // This route is synchronous and blocks on each task with Wait, so a failing task
            // surfaces as an AggregateException.
            Get["/danmaku/{guid}"] = o =>
            {
                string guid = o.guid;
                var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                var task = libraryManager.FindVideoFileById(guid);
                task.Wait();
                // The as cast yields null for a result that is not a VideoFile, which also
                // produces the 404.
                var file = task.Result as VideoFile;
                if (file == null)
                {
                    return 404;
                }
                var loadTask = InjectionContext.Default.GetObject<IDanmakuFetchManager>().Restore(file.VideoHash);
                loadTask.Wait();
                // The restored comment list is paired with the file's hash, converted with ToV3
                // and then CommentConvert before being written as XML.
                var danmaku = DMUtils.CommentConvert(new DanmakuFetchResult()
                {
                    CommentList = loadTask.Result,
                    VideoHash = file.VideoHash
                }.ToV3());
                return Response.AsXml(danmaku);
            };

            Get["/media/{encodedFn}", true] = async (o, _) =>
            {
                var encodedFileName = o.encodedFn as string;
                // The decoded route value serves as the video id for the library lookup.
                var videoHash = DanmakuRestoreManager.DecodeFileName(encodedFileName);
                var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
                await libraryManager.Initialize();
                var file = await libraryManager.FindVideoFileById(videoHash);
                if (file == null)
                {
                    return 404;
                }
                var fileInfo = new FileInfo(file.Path);
                // Every file in the video's directory is scanned, and only names ending in a
                // subtitle extension (case-insensitive) are kept; none gives an empty list.
                var ret = Directory.GetFiles(fileInfo.DirectoryName);
                return Response.AsXml(ret
                    .Where(sf => SubtitleFileInitializer.FileExtNames.Any(x => sf.EndsWith(x, StringComparison.InvariantCultureIgnoreCase)))
                    .Select(sf => new FileInfo(sf))
                    .Select(sf => new SubtitleInfo { fileName = sf.Name, fileSize = sf.Length })
                    .ToList());
            };
        }
    }
}
