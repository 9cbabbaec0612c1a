/*
 * Streams a file from the host's registry at /uri: the number picks a stored path, a shared token
 * is checked, and the file is returned in parts with DLNA headers.
 */
using Nancy;
using Zensatec.Entity;
using System.IO;

namespace PeldeRen.Client.WebHost
{
    public class DLNAModule : NancyModule
    {
        public DLNAModule()
        {
            this.Get["/uri", true] = async (parameters, a) =>
            {
                // The file number comes from the "path" query value and the token from "token",
                // both supplied by the client.
                int id = Request.Query.path;
                string token = Request.Query.token;
                string path = FileStorage.HostController.GetRegistry()[id];
                // A blank path or token gives 401 before the file's existence or the token's value
                // is checked.
                if (string.IsNullOrWhiteSpace(path) || string.IsNullOrWhiteSpace(token))
                {
                    return 401;
                }
                else if (!File.Exists(path))
                {
                    return 404;
                }
                else if (token != Zensatec.Configuration.GlobalConfig.WebHost.Config.DlnaToken)
                {
                    return 403;
                }
                // The file opens read-only with shared read access, so several requests can read
                // it at once, and the MIME type follows its extension.
                return new PartialContentResponse(() => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), ApiModule.GetMimeType(Path.GetExtension(path)), Context)
                {
                    Headers = { { "EnableDlna", "true" } ,{ "transferMode.dlna.org", "Streaming" }}
                };
            };
        }
    }
}
