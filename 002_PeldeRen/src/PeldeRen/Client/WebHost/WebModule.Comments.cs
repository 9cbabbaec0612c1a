/*
 * Serves a video's comment file as text/xml, looking the video up in the library by hash or by id
 * and answering 404 when the video or its comment file is missing.
 */
using System.IO;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        private async Task<object> GetComments(dynamic Context)
        {
            var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            await libraryManager.Initialize();
            VideoFile file = await libraryManager.FindVideoFileByHash(Context.hash);
            if (file == null)
                return 404;
            // The first candidate swaps the extension, so a video at movie.mp4 is looked for as
            // movie.xml.
            var path = System.IO.Path.ChangeExtension(file.Path, "xml");

            if (File.Exists(path))
                return Response.AsText(File.ReadAllText(path), "text/xml");

            // The fallback appends xml with no dot, so movie.mp4 becomes movie.mp4xml.
            path = file.Path + "xml";
            if (File.Exists(path))
                return Response.AsText(File.ReadAllText(path), "text/xml");
            return 404;
        }

        /// <summary>
        /// The player page names the video by its id; the comment files are found by its hash.
        /// </summary>
        private async Task<object> GetCommentsById(dynamic o)
        {
            var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            await libraryManager.Initialize();
            VideoFile file = await libraryManager.FindVideoFileById(o.id);
            if (file == null)
                return 404;
            // Only the hash is passed on, so GetComments initializes the library again and finds
            // the same file a second time by hash.
            return await GetComments(new { hash = file.Hash });
        }
    }
}
