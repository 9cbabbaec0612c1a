/*
 * Sends and fetches danmaku comments for the current match. When the episode id parses as a long,
 * the code uses the REST client in commentApi; otherwise it uses commentService. For file loads,
 * SendComment stores each comment in the send cache before sending it and removes the entry only
 * after a successful REST reply. SendCommentsInCache later resends what remains, re-matching each
 * cached file through MatchManager. Fetched comments become DmItem objects through ToDmItem, which
 * parses a comma-separated parameter string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CacheMappingExtensions;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using IO.Swagger.Api;
using IO.Swagger.Client;
using Zensatec.Entity.Model;
using PeldeRen.ClientLibrary.Service;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.Log;
using Resources2;

namespace DanmakuComments
{
    internal class CommentManager : GeneralInjected, ICommentManager
    {
        /// <summary>
        /// Taken from ServiceFactory in the constructor and used only for episode ids that are not
        /// numeric.
        /// </summary>
        private readonly ICommentService commentService;
        /// <summary>
        /// Built once with the default Swagger configuration and shared by every REST call in this
        /// class.
        /// </summary>
        private readonly ICommentApi commentApi;

        [Inject]
        public IContext Context { get; set; }

        [Inject]
        public IUserManager UserManager { get; set; }

        [Inject]
        public ISendCommentCacheAccessor SendCommentCache { get; set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        /// <summary>
        /// Injected properties are not read here, so they stay unused until a send or fetch runs.
        /// </summary>
        public CommentManager()
        {
            commentService = ServiceFactory.CommentService;
            commentApi = new CommentApi(IO.Swagger.Client.Configuration.Default);
        }

        public async Task SendComment(DmItem dmItem)
        {
            // Loads without a local file send straight to the service with no caching, since
            // SendCommentsInCache can only resend comments of a file; a failed send there is
            // logged and lost.
            if (Context.GetLoadType() != LoadType.File)
            {
                await SendCommentLocally(dmItem);
                return;
            }

            try
            {
                var match = Context.CurrentMatch;
                if (match != null)
                {
                    Logger.Info(GetResourceString(87540) + match.EpisodeId);
                    // Only numeric episode ids go through the cache; non-numeric ones go to
                    // commentService uncached, so a failure there is only logged.
                    if (long.TryParse(match.EpisodeId, out var episodeId))
                    {
                        var filePath = Context.CurrentFile.FilePath;
                        var cacheEntity = EntityMappers.ToSendCommentEntity(dmItem, filePath);
                        // The entry is stored before the send, so a false result or an exception
                        // from the send leaves it for SendCommentsInCache to retry.
                        var cacheId = await SendCommentCache.AddSendComment(cacheEntity);
                        if (await SendCommentByEpisodeId(episodeId, dmItem))
                        {
                            await SendCommentCache.RemoveSendCommentCache(cacheId);
                        }
                    }
                    else
                    {
                        var status = UserManager.Status;
                        await commentService.SendComment(match, dmItem, status.UserId, status.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the cache or either send path are logged and swallowed, so callers
                // never learn that a send failed.
                Logger.Warning(ex, GetResourceString(87604), GetResourceString(87630), 74);
            }
        }

        /// <summary>
        /// Exceptions from the API call are not caught here; SendComment catches them and keeps the
        /// cache entry.
        /// </summary>
        public async Task<bool> SendCommentByEpisodeId(long episodeId, DmItem dmItem)
        {
            var request = new SendCommentRequest
            {
                comment = dmItem.Message,
                color = dmItem.Color,
                time = dmItem.Time,
                mode = (int)dmItem.Mode
            };
            var response = await commentApi.CommentSendCommentAsyncAsync(episodeId, request);
            return response.success;
        }

        private async Task SendCommentLocally(DmItem dmItem)
        {
            try
            {
                // A null CurrentMatch throws inside this try and ends in the warning below instead
                // of reaching the caller.
                if (long.TryParse(Context.CurrentMatch.EpisodeId, out var episodeId))
                {
                    var request = new SendCommentRequest
                    {
                        comment = dmItem.Message,
                        color = dmItem.Color,
                        time = dmItem.Time,
                        mode = (int)dmItem.Mode
                    };
                    // The response is ignored, so a reply without success is not noticed on this
                    // path.
                    await commentApi.CommentSendCommentAsyncAsync(episodeId, request);
                }
                else
                {
                    var status = UserManager.Status;
                    await commentService.SendComment(Context.CurrentMatch, dmItem, status.UserId, status.Token);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, GetResourceString(87824), GetResourceString(87630), 137);
            }
        }

        public async Task SendCommentsInCache(Func<MatchResult[], string, MatchResult> chooseMatch)
        {
            var cachedComments = await SendCommentCache.GetAllSendCommentCache();
            // Each entry is resent in turn and awaited, so this method returns only after all
            // resends finish; each body catches its own errors so one failure does not stop the
            // rest.
            foreach (var cacheEntity in cachedComments)
            {
                try
                {
                    // An entry whose file no longer exists can never be re-matched, so it is
                    // dropped.
                    if (!File.Exists(cacheEntity.FileName))
                    {
                        await SendCommentCache.RemoveSendCommentCache(cacheEntity.CID);
                        continue;
                    }

                    var fileInformation = new FileInformation { FilePath = cacheEntity.FileName };
                    var matches = await MatchManager.GetMatches(fileInformation, true, true, ServiceForceMatchMode.All, false);
                    MatchResult match = null;
                    // One match is used directly and several go to the caller's chooseMatch with
                    // the file name. Zero matches, or chooseMatch returning null, leave match
                    // null, and the entry is then removed below.
                    if (matches.Count == 1)
                    {
                        match = matches.First();
                    }
                    else if (matches.Count > 1)
                    {
                        match = chooseMatch(matches.ToArray(), cacheEntity.FileName);
                    }

                    if (match != null)
                    {
                        try
                        {
                            var request = new SendCommentRequest
                            {
                                time = cacheEntity.Time,
                                color = cacheEntity.Color,
                                comment = cacheEntity.Message,
                                mode = cacheEntity.Mode
                            };
                            // long.Parse throws on a non-numeric episode id. The inner catch logs
                            // it and the entry stays cached.
                            var response = await commentApi.CommentSendCommentAsyncAsync(long.Parse(match.EpisodeId), request);
                            if (response.success)
                            {
                                // Only a successful reply removes the entry; an unsuccessful one
                                // is retried on the next call.
                                await SendCommentCache.RemoveSendCommentCache(cacheEntity.CID);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning(ex, GetResourceString(101088), GetResourceString(87630), 185);
                        }
                    }
                    else
                    {
                        await SendCommentCache.RemoveSendCommentCache(cacheEntity.CID);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, GetResourceString(101088), GetResourceString(87630), 195);
                }
            }
        }

        public async Task<List<DmItem>> GetComments(string episodeId, long from = 0L)
        {
            // Numeric ids use the REST endpoint starting from the given position; any other id
            // falls back to commentService.
            if (long.TryParse(episodeId, out var id))
            {
                var response = await commentApi.CommentGetAsyncAsync(id, from);
                // A null response or null comment list yields an empty list. A malformed parameter
                // string makes ToDmItem throw straight to the caller.
                return response?.comments?.Select(ToDmItem).ToList() ?? new List<DmItem>(0);
            }

            return await commentService.GetComments(episodeId, from);
        }

        public async Task<List<DmItem>> GetExtComments(string url)
        {
            var response = await commentApi.CommentGetExtCommentAsyncAsync(url);
            return response?.comments?.Select(ToDmItem).ToList() ?? new List<DmItem>(0);
        }

        /// <summary>
        /// The p field holds at least four comma-separated values: time, mode, color and user id.
        /// For example, "12.5,4,16777215,abc" gives Time 12.5, Mode 4, Color 16777215 and UserID
        /// "abc".
        /// </summary>
        private static DmItem ToDmItem(CommentData comment)
        {
            var parameters = comment.p.Split(new[] { ',' });
            // The invariant culture makes "." the decimal separator whatever the machine's locale
            // is. The int parses below use the current culture.
            var time = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            var mode = int.Parse(parameters[1]);
            // Any mode other than 1, 4 or 5 is forced to 1, so a mode of 2 becomes 1.
            if (mode != 1 && mode != 4 && mode != 5)
            {
                mode = 1;
            }
            var color = int.Parse(parameters[2]);
            var userId = parameters[3];
            // Size is fixed at 25, and the cid value fills both ID and Timestamp.
            return new DmItem
            {
                ID = comment.cid,
                Time = time,
                Mode = (TextMode)mode,
                Color = color,
                Message = comment.m,
                Size = 25,
                Timestamp = comment.cid,
                UserID = userId
            };
        }

        /// <summary>
        /// Looks up a localized string by its numeric id; used only for log text.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return StringResources.GetString(id);
        }
    }
}
