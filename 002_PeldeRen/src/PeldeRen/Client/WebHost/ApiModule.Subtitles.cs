/*
 * Two Nancy route handlers expose the subtitle files that sit beside a library video. Each
 * resolves the library manager from the injection context, awaits its Initialize, and then looks
 * up the video by the route's filename value. GetSubtitles lists matching .srt, .ssa and .ass
 * files with their names and sizes as JSON. GetSubtitleFile returns one of those files as plain
 * text, or 404.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nancy;
using Nancy.Responses;
// ReSharper disable RedundantQualifier

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        #region GetSubtitles

        public async Task<object> GetSubtitles(dynamic Request)
        {
            string fileId = Request.filename;
            var libraryManager = Torlatro.Injection.InjectionContext.Default.GetObject<global::Zensatec.ClientModel.ILibraryManager>();
            // Initialize is awaited before FindVideoFileById, and the second handler keeps the
            // same order.
            await libraryManager.Initialize();

            //auto search
            var videoFileInfo = await libraryManager.FindVideoFileById(fileId);
            {
                if (videoFileInfo != null)
                {
                    String path = videoFileInfo.Path;
                    String directory = System.IO.Path.GetDirectoryName(path);
                    String fileName = System.IO.Path.GetFileNameWithoutExtension(path);
                    // The search is non-recursive and keeps names that start with the video's base
                    // name, so movie.mkv matches movie.srt and movie.en.ass; the extension test
                    // ignores case.
                    var files = Directory.GetFiles(directory, fileName + "*", SearchOption.TopDirectoryOnly).Where(sf =>
                        sf.EndsWith(".srt", StringComparison.InvariantCultureIgnoreCase)
                        || sf.EndsWith(".ssa", StringComparison.InvariantCultureIgnoreCase)
                        || sf.EndsWith(".ass", StringComparison.InvariantCultureIgnoreCase)).Select(sf => new FileInfo(sf)).ToArray();
                    var infos = files.Select(sf =>
                    {
                    var s = new SubtitleInfo();
                    s.fileName = sf.Name;
                    s.fileSize = sf.Length;
                     return s;
                }).ToArray();

                // Only the bare file name is sent, which is the value a client passes back as the
                // fileName query parameter.
                return Response.AsJson(new SubtitleInfoResponse()
                { subtitles = infos });
                }
                else
                {
                    // An unknown video id gives an empty list rather than a 404.
                    return Response.AsJson(new SubtitleInfoResponse()
                    { subtitles = new SubtitleInfo[0] });
                }
            }

           
        }

        public async Task<object> GetSubtitleFile(dynamic Request)
        {
            string videoId = Request.filename;
            // The video id comes from the route, but the subtitle name comes from the query
            // string.
            string fileName = this.Request.Query.fileName;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return 404;
            }

            var libraryManager = Torlatro.Injection.InjectionContext.Default.GetObject<global::Zensatec.ClientModel.ILibraryManager>();
            await libraryManager.Initialize();

            var videoFileInfo = await libraryManager.FindVideoFileById(videoId);
            if (videoFileInfo == null)
            {
                return 404;
            }

            // Both paths go through GetFullPath, so a name like "..\x.srt" or "sub\x.srt" no
            // longer has the video's folder as its parent and is answered with 404.
            String directory = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(videoFileInfo.Path));
            String filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directory, fileName));
            if (!string.Equals(System.IO.Path.GetDirectoryName(filePath), directory, StringComparison.OrdinalIgnoreCase))
            {
                return 404;
            }

            if (!File.Exists(filePath))
            {
                return 404;
            }

            // The file is read whole into memory.
            if (filePath.EndsWith(".ssa", StringComparison.InvariantCultureIgnoreCase)
                || filePath.EndsWith(".srt", StringComparison.InvariantCultureIgnoreCase)
                || filePath.EndsWith(".ass", StringComparison.InvariantCultureIgnoreCase))
            {
                return Response.AsText(File.ReadAllText(filePath), "text/plain");
            }

            return 404;
        }
        #endregion
    }
}
