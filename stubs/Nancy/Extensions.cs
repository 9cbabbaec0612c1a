// Stand-in for Nancy.Extensions: redirects from a context and reading a request body as text.
using System.IO;
using System.Text;
using Nancy.Responses;

namespace Nancy.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>A 303 redirect; a leading "~" stands for the application root.</summary>
        public static Response GetRedirect(this NancyContext context, string path)
        {
            return new RedirectResponse(path.StartsWith("~") ? path.Substring(1) : path);
        }
    }

    public static class StreamExtensions
    {
        public static string AsString(this Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
