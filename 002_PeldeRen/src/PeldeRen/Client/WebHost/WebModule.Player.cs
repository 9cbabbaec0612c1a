/*
 * Serves the video player page for the id in the route: it looks up the file, returns 404 if none
 * matches, records the play, and renders the "Player" view. The view model holds a stream URL with
 * a token from CreateStreamToken, subtitle and comment URLs, comment-appearance settings and a
 * theme color taken from the WPF accent resource. The model also lists the files of the same
 * anime, flagging the current one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nancy;
using Nancy.Responses;
using Nancy.Security;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using System.Windows;
using System.Xml.Serialization;
using Torlatro.Injection;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        public async Task<dynamic> Player(dynamic o)
        {
            ILibraryManager libraryManager = InjectionContext.Default.GetObject<ILibraryManager>();
            // Awaited before the id lookup and before the VideoFiles query further down.
            await libraryManager.Initialize();
            string videoId = o.id;
            string themeColorHtml;
            VideoFile video = await libraryManager.FindVideoFileById(videoId);
            // An unknown id returns 404 before AddLastPlay runs, so no play is recorded for it.
            if (video == null)
            {
                return HttpStatusCode.NotFound;
            }
            string fileExtension = Path.GetExtension(video.Path);
            IEnumerable<VideoFile> videoFiles;
            await libraryManager.AddLastPlay(video.Path);
            //设置主题色
            object themeColor = Application.Current.Resources["AccentColor"];
            // A missing resource or a non-Color value falls back to the fixed hex color; for
            // example, a Color with R=0, G=120, B=215 becomes "rgb(0,120,215)".
            if (themeColor is System.Windows.Media.Color)
            {
                System.Windows.Media.Color color = (System.Windows.Media.Color)themeColor;
                themeColorHtml = string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
            }
            else
            {
                themeColorHtml = "#fcce42";
            }
            // The returned token goes into the stream URL's token query, so the stream link carries
            // the token rather than the file path.
            string token = CreateStreamToken(video);
            // A positive AnimeId lists every library file with that AnimeId, ordered by EpisodeId
            // and then by Path; otherwise the list holds only this video.
            if (video.AnimeId > 0)
            {
                videoFiles = from vf in libraryManager.VideoFiles
                             where vf.AnimeId == video.AnimeId
                             orderby vf.EpisodeId, vf.Path
                             select vf;
            }
            else
            {
                videoFiles = new VideoFile[] { video };
            }
            //渲染
            VideoFile[] files = videoFiles.ToArray();
            // PreserveAreaPercent is inverted, so a setting of 20 becomes "80%". Duration is cast
            // to int, which drops any fraction. IsAdmin is true only for the user name "admin". In
            // VideoFiles, r marks the entry whose Id equals the current video's.
            return View["Player", new
            {
                SiteName = GlobalConfig.WebHost.Config.WebSiteName,
                AboutLink = GlobalConfig.WebHost.Config.AboutLink,
                VideoId = video.Id.ToString(),
                Hash = video.Hash,
                VideoPath = string.Concat("/QuickInfo/", videoId, fileExtension, "?token=", token),
                VideoSubTitle = "/api/subtitle/?path=" + videoId,
                CommentData = "/api/comment/" + videoId + "/source.xml",
                AnimeId = video.AnimeId,
                AnimeTitle = video.AnimeTitle + " - ",
                EpisodeId = video.EpisodeId,
                videoTitle = video.EpisodeTitle + video.Name,
                themeColor = themeColorHtml,
                Duration = string.Format("{0}", (int)GlobalConfig.CommentAppearance.Config.Duration),
                FontSize = GlobalConfig.CommentAppearance.Config.FontSize.ToString() + "px",
                PreserveAreaPercent = (100 - GlobalConfig.CommentAppearance.Config.PreserveAreaPercent).ToString() + "%",
                IsAdmin = this.Context.CurrentUser.UserName == "admin",
                UserName = this.Context.CurrentUser.UserName,
                VideoFiles = (from f in files
                              select new { k = f.Id, t = f.EpisodeTitle, n = System.IO.Path.GetFileName(f.Path), r = f.Id == video.Id }).ToArray()
            }];
        }
    }
}
