/*
 * Serves a video's screenshot over the API by looking the video up by hash and returning its image
 * file as PNG, or a bundled load-failed image when no usable file exists.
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
    /// <summary>
    ///     api响应模块
    /// </summary>
    public partial class ApiModule : NancyModule
    {
        /// <summary>
        ///     获取视频截图并输出
        /// </summary>
        private async Task<object> GetAsync(dynamic o)
        {
            var libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            // The library manager is initialized on every request before the lookup.
            await libraryManager.Initialize();
            VideoFile file = await libraryManager.FindVideoFileByHash(o.id);
            // A missing record, a blank path or a deleted file each leads to the fallback image.
            if (file != null && !string.IsNullOrWhiteSpace(file.ImageFilePath) && File.Exists(file.ImageFilePath))
            {
                return Response.AsFile(file.ImageFilePath, "image/png");
            }
            return
                Response.FromStream(
                    Application.GetResourceStream(new Uri("/Resources/img_loadFailed.png", UriKind.Relative)).Stream,
                    "image/png");

        }
    }
}
