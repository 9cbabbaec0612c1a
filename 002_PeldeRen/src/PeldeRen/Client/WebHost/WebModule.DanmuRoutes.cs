/*
 * Adds two HTTP routes for bullet comments on library video files: a GET that lists every comment
 * loaded for a file, and a POST that validates and sends one new comment. Both routes resolve
 * their services from the default injection context. Both await Initialize on the library manager
 * before looking a file up by id. Failures map to bare status codes, while successes return a
 * code-0 envelope.
 */
using Torlatro.Injection;
using Nancy;
using Nancy.Extensions;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        /// <summary>
        /// Routes are registered inside the constructor, so they exist as soon as the module is
        /// constructed.
        /// </summary>
        public WebModule()
        {
            Get("/danmu/all/{id}" , async (parameters) =>
            {
                // The dynamic route value is converted to string here so that FindVideoFileById
                // receives a typed id.
                string id = parameters.id;
                var libraryManager = InjectionContext.Default.GetObject<Zensatec.ClientModel.ILibraryManager>();
                await libraryManager.Initialize();
                var videoFile = await libraryManager.FindVideoFileById(id);
                if (videoFile == null)
                {
                    // Nancy turns a returned int into a response with that status code.
                    return 404;
                }
                
                // Comments are loaded by the file's path with a fresh MatchContext, and each item
                // is mapped through BuildItemRow.
                var dmItems = await InjectionContext.Default.GetObject<Zensatec.ClientModel.ILoadManager>().LoadCommentsAsync(videoFile.Path, new Zensatec.ClientModel.MatchContext(), true);
                var response = new
                {
                    code = 0,
                    data = dmItems.Select(BuildItemRow).ToArray()
                };
                
                return Response.AsJson(response);
            });

            Post("/danmu/set", async (parameters) =>
            {
                var dmString = Request.Body.AsString();
                // The template object only supplies property names and types to
                // DeserializeAnonymousType.
                var dm = new
                {
                    id = "",
                    time = 1.234f,
                    text = "",
                    color = 0xFFFFFF,
                    type = 0
                };
                dm = JsonConvert.DeserializeAnonymousType(dmString, dm);
                if (dm.time < 0)
                {
                    return 400;
                }
                // Color must fit in 24-bit RGB, so 0x1000000 or any negative value gives 400.
                if (dm.color < 0 || dm.color > 0xFFFFFF)
                {
                    return 400;
                }
                if (string.IsNullOrWhiteSpace(dm.text))
                {
                    return 400;
                }

                var libraryManager = InjectionContext.Default.GetObject<Zensatec.ClientModel.ILibraryManager>();
                await libraryManager.Initialize();
                var videoFile = await libraryManager.FindVideoFileById(dm.id);
                if (videoFile == null)
                {
                    return 404;
                }
                // Only files with a positive EpisodeId can take comments: others get 403,
                // logged-out users get 401, and a failed send gets 500.
                if (videoFile.EpisodeId > 0)
                {
                    var userManager = InjectionContext.Default.GetObject<Zensatec.ClientModel.IUserManager>();

                    if (userManager.Status.LoginStatus == Zensatec.ClientModel.LoginStatus.LoggedIn)
                    {
                        var cm = InjectionContext.Default.GetObject<Zensatec.ClientModel.ICommentManager>();
                        var result = await cm.SendCommentByEpisodeId(videoFile.EpisodeId, new DmEngine.DmItem() {Time = dm.time, DanmuKuType = CodeToTextMode(dm.type), Color = dm.color, Contents = dm.text });
                        if (result)
                        {
                            // The posted values are echoed back, and cid is a new random GUID
                            // rather than a value from the send.
                            return new
                            {
                                code = 0,
                                data = new
                                {
                                    cid = Guid.NewGuid().ToString(),
                                    id = dm.id,
                                    author = userManager.Status.UserName,
                                    time = dm.time,
                                    text = dm.text,
                                    color = dm.color,
                                    type = dm.type,
                                    videotitle = Request.UserHostAddress,
                                    file = string.Empty,
                                    date = (long)(((DateTime.UtcNow - new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds)),
                                    flag = 0
                                }
                            };
                        }
                        else
                        {
                            return 500;
                        }
                    }
                    return 401;
                }
                return 403;
            });
        }
    }
}
