// Stand-in for Nancy.Responses: the redirect and file responses.
using System.IO;
using System.Web;

namespace Nancy.Responses
{
    public class RedirectResponse : Response
    {
        public RedirectResponse(string location)
        {
            StatusCode = HttpStatusCode.SeeOther;
            Headers["Location"] = location;
        }
    }

    /// <summary>A file, relative to the application folder or rooted; 404 when it is missing.</summary>
    public class GenericFileResponse : Response
    {
        public GenericFileResponse(string filePath) : this(filePath, MimeMapping.GetMimeMapping(filePath))
        {
        }

        public GenericFileResponse(string filePath, string contentType)
        {
            // Rooted paths are served from anywhere here, unlike Nancy, which answers 404 outside
            // its safe root paths.
            var fullPath = Path.Combine(NancyEngine.RootPath, filePath);
            if (!File.Exists(fullPath))
            {
                StatusCode = HttpStatusCode.NotFound;
                return;
            }
            ContentType = contentType;
            Contents = stream =>
            {
                using (var file = File.OpenRead(fullPath))
                {
                    file.CopyTo(stream);
                }
            };
        }
    }
}
