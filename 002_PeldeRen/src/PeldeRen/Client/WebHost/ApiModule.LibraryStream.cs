/*
 * Streams a video file from the library by the id in the route's Api value as a partial-content
 * response, or answers 404 when no file matches.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        private async Task<object> GetLibraryFileStream(dynamic o)
        {
            var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            // The library manager is initialized before the lookup below uses it.
            await libraryManager.Initialize();

            string api = o.Api;
            VideoFile file = await libraryManager.FindVideoFileById(api);
            if (file != null)
            {
                // The MIME type is chosen from the file's extension.
                return new PartialContentResponse(() => File.OpenRead(file.Path), GetMimeType(Path.GetExtension(file.Path)), Context, false, null);
            }
            // Nancy turns the integer into a 404 status response.
            return 404;
        }
    }
}
