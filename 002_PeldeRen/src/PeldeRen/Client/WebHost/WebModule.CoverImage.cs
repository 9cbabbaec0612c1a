/*
 * Serves a video's cover image by looking up the route's id through the injected library manager
 * and returning its image file, or a bundled thumbnail resource otherwise.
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
    public partial class WebModule : NancyModule
    {
        private async Task<object> GetCoverImage(dynamic o)
        {
            ILibraryManager libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            await libraryManager.Initialize();
            dynamic key = o.id;
            VideoFile videoFile = await
                libraryManager.FindVideoFileById(key);
            // Falls back when the video is not found, its image path is blank, or that file is
            // missing on disk.
            if (videoFile != null && !string.IsNullOrWhiteSpace(videoFile.ImageFilePath) && File.Exists(videoFile.ImageFilePath))
                return Response.AsFile(videoFile.ImageFilePath, "image/png");
            Stream stream =
                Application.GetResourceStream(new Uri("graphics/FilterFeatThumbnail.png", UriKind.Relative))
                    .Stream;
            return Response.FromStream(stream, "image/png");
        }
    }
}
