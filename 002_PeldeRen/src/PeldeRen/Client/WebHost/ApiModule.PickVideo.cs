/*
 * Serves a video's thumbnail as PNG: the library finds the video by the request's path and returns
 * its image file, or a bundled video icon when no usable image exists.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.Injection;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        public async Task<object> PickVideo(dynamic o)
        {
            var context = InjectionContext.Default;
            var library = context.GetObject<ILibraryManager>();
            await library.Initialize();
            VideoFile file = await library.FindVideoFileByPath(o.path);
            // The icon is used when no video matches, the image path is blank, or that file is
            // missing on disk.
            if (file == null || string.IsNullOrWhiteSpace(file.ImageFilePath) || !File.Exists(file.ImageFilePath))
            {
                return Response.FromStream(Application.GetResourceStream(new Uri("icons/video.png", UriKind.Relative)).Stream, "image/png");
            }
            else
            {
                return Response.AsFile(file.ImageFilePath, "image/png");
            }
        }
    }
}
