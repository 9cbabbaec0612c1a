/*
 * Serves the video library page. The handler initializes the library manager taken from the
 * injection context and sorts its video files. It can narrow them to one series id or a title
 * keyword given in the query. It then builds a view model with per-file display text, per-series
 * groups and version text. One async handler is bound to two route paths, and each request creates
 * its own converter instances.
 */
using Zensatec.ClientModel;
using PeldeRen.Client.Pages.Converter;
using Torlatro.Injection;
using Nancy;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Zensatec.Configuration;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        private void AddLibraryRoutes()
        {
            // The chained assignment binds the same lambda to both paths, and the true flag
            // registers it as an async route.
            Get[LookupString(18932), true] = Get["/ui/index", true] = async (o, ct) =>
            {
                var libraryManager= InjectionContext.Default.GetObject<ILibraryManager>();
                // Initialize is awaited on every request before VideoFiles is read.
                await libraryManager.Initialize();
                // Sorting by title, then episode id, then path gives a fixed order that the
                // filters below keep.
                var videoFiles = libraryManager.VideoFiles.OrderBy(vf => vf.AnimeTitle)
                    .ThenBy(vf => vf.EpisodeId).ThenBy(vf => vf.Path).ToArray();

                var animeIdParameter = Request.Query[Resources2.StringResources.GetString(70100)];
                var keywordParameter = Request.Query[Resources2.StringResources.GetString(70118)];
                var animeId = -1;
                bool filteredByAnime = false;
                // A series id in the query wins over a title search keyword; a negative or
                // unparsable id falls through to the keyword check.
                if (animeIdParameter.HasValue && int.TryParse(animeIdParameter.Value, out animeId) && animeId >= 0)
                {
                    // For example, an id of 5 keeps only files whose AnimeId is 5, while -3 or
                    // non-numeric text falls through to the keyword branch.
                    videoFiles = videoFiles.Where(vf => vf.AnimeId == animeId).ToArray();
                    filteredByAnime = true;
                }
                else if (keywordParameter.HasValue && !string.IsNullOrWhiteSpace(keywordParameter.Value))
                {
                    string keyword = keywordParameter.Value;
                    // Contains is a case-sensitive match, and files with a null title are always
                    // dropped here.
                    videoFiles = videoFiles.Where(vf => vf.AnimeTitle != null && vf.AnimeTitle.Contains(keyword)).ToArray();
                }

                // 前台自定义背景图
                var backgroundURL = Resources2.StringResources.GetString(17950);
                var custimizedBackGround = Resources2.StringResources.GetString(17990) + Zensatec.Configuration.GlobalConfig.Appearance.Config.BackgroundImageFile;
                // The background switches to the second resource string only when the combined
                // path names an existing file.
                if (!string.IsNullOrWhiteSpace(custimizedBackGround) && File.Exists(custimizedBackGround))
                {
                    backgroundURL = Resources2.StringResources.GetString(18018);
                }

                // These converters are created once per request and reused for every file in the
                // projection below.
                var durationToTextConverter = new DurationToTextConverter();
                var dateTimeTextToStringConverter = new DateTimeTextToStringConverter();
                var sizeToTextConverter = new SizeToTextConverter();

                // Random is true whenever a series filter was applied, whatever the homepage
                // setting. videoItems and VideoGroups are deferred queries, so the converters and
                // File.GetLastWriteTime run only when the view enumerates them. OrderBy is stable,
                // so items with the same AnimeId keep their title, episode and path order. Each
                // group holds at least one file, and its title comes from PreferNonBlank given the
                // first file's title and a resource fallback.
                return View[Resources2.StringResources.GetString(70198), new
                {
                    SiteName = Zensatec.Configuration.GlobalConfig.WebHost.Config.WebSiteName,
                    AboutLink = Zensatec.Configuration.GlobalConfig.WebHost.Config.AboutLink,
                    Random = filteredByAnime || (Zensatec.Configuration.GlobalConfig.WebHost.Config.ShowHomepageVideoList),
                    IsAdmin = Context.CurrentUser.UserName == Resources2.StringResources.GetString(18790),
                    UserName = Context.CurrentUser.UserName,
                    Background = backgroundURL,
                    AnimeFiltered = filteredByAnime,
                    videoItems = videoFiles.Select(f => new
                    {
                        AnimeId = f.AnimeId,
                        AnimeTitle = f.AnimeTitle,
                        EpisodeId = f.EpisodeId,
                        EpisodeTitle = f.EpisodeTitle,
                        Duration = durationToTextConverter.Convert(f.Duration, typeof(string), null, CultureInfo.CurrentCulture),
                        LastModifyTime = dateTimeTextToStringConverter.Convert(File.GetLastWriteTime(f.Path), typeof(string), null, CultureInfo.CurrentCulture),
                        Size = sizeToTextConverter.Convert(f.Size, typeof(string), null, CultureInfo.CurrentCulture),
                    }).OrderBy(f => f.AnimeId),
                    VideoGroups = videoFiles.GroupBy(vf => vf.AnimeId).Select(g => new
                    {
                        Id = g.Key,
                        Title = PreferNonBlank(g.FirstOrDefault()?.AnimeTitle, Resources2.StringResources.GetString(70090)),
                        Count = g.Count(),
                    }),
                    Version = string.Format(Resources2.StringResources.GetString(70222),
                        Assembly.GetExecutingAssembly().GetName().Version,
                        typeof(ILibraryManager).Assembly.GetName().Version,
                        DateTime.Now),
                }];
            };
        }

    }
}
