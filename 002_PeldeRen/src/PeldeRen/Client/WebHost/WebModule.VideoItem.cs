/*
 * Serves a library video as a streamed partial-content response: it resolves the file by id,
 * checks the query token against it, and only then opens it for reading. A missing file returns
 * 404 and a bad token returns 401, both as bare status codes.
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
        private async Task<object> GetVideoItemById(dynamic o)
        {
            int status = 200;
            ILibraryManager libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            await libraryManager.Initialize();

            string id = o.id;
            // Strips any extension from the route id, so "abc.mp4" is looked up as "abc".
            id = Path.GetFileNameWithoutExtension(id);

            VideoFile file = await libraryManager.FindVideoFileById(id);
            if (file == null)
            {
                status = 404;
                return status;
            }
            else
            {
                string token = Request.Query.token;
                if (!IsTokenValid(file, token))
                {
                    status = 401;
                    return status;
                }

                // The MIME type comes from the stored file path's extension, not from the
                // requested id.
                var contentType = ApiModule.GetMimeType(Path.GetExtension(file.Path));
                var context = this.Context;

                // The factory opens the stream only when the response runs, and FileShare.Read
                // lets other readers open the same file.
                var result = new PartialContentResponse(() => 
                {
                    return new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.Read);

                }, contentType, context, false, null);
                return result;
            }
        }
    }
}
