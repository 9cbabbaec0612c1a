/*
 * Matches a video to an episode and records the kind of match in the shared Context.MatchType.
 * MatchUrl asks the user through a choice window. Match asks the match provider for candidates,
 * takes a single one directly, settles several by the anime of the previous match kept in the
 * MatchContext, and otherwise falls back to the choice window. Each Match call ends by updating or
 * clearing that MatchContext, so its outcome decides how the next call breaks ties.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.Client.AppWindow;
using FirstFloor.ModernUI;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CommentLoading
{
    partial class LoadManager : GeneralInjected, ILoadManager
    {
        public async Task<MatchResult> MatchUrl(Uri uri)
        {
            Logger.Info("手动匹配网络视频：" + uri?.ToString());
            // The window opens with no candidates and no file information, so the result is
            // whatever the user supplies in it.
            ChooseMatchWindowViewModel vm = new ChooseMatchWindowViewModel(new List<MatchResult>(0), null, true);
            ShowChooseMatchWindow(vm);
            MatchResult result = vm.Result;
            Context.MatchType = (result.IsEmptyMatch()) ? MatchType.MatchNone : MatchType.MatchDirectly;
            return result;
        }

        public async Task<MatchResult> Match(FileInformation fileInfo, MatchContext context,bool supressWindow = false)
        {
            MatchResult result = null;
            try
            {
                var matches = await MatchProvider.GetMatches(fileInfo, true, GlobalConfig.Connection.Config.EnableMatchService, ServiceForceMatchMode.All, true);
                Logger.Info("匹配结果数量：" + matches.Count.ToString());
                if (matches.Count == 1)
                {
                    result = matches[0];
                    Context.MatchType = (result.IsEmptyMatch()) ? MatchType.MatchNone : MatchType.Normal;
                    await MatchProvider.AddOrUpdateMatch(result, fileInfo, false);
                }
                else if (matches.Count > 1)
                {
                    // With several candidates, first look for one of the same anime as the
                    // previous match before asking the user.
                    result = FindContextMatch(context, fileInfo.ToVideoInformation().FileName, matches);
                    if (result != null)
                    {
                        Context.MatchType = MatchType.Normal;
                        await MatchProvider.AddOrUpdateMatch(result, fileInfo, true);
                    }
                    else
                    {
                        ChooseMatchWindowViewModel vm = new ChooseMatchWindowViewModel(matches, fileInfo, false);
                        // When supressWindow is set, no window is shown and vm.Result is taken as
                        // the view model holds it without any user choice.
                        if (!supressWindow)
                        {
                            ShowChooseMatchWindow(vm);
                        }
                        // A choice made in the window counts as MatchDirectly, while an empty
                        // choice counts as MatchNone.
                        result = vm.Result;
                        Context.MatchType = (result.IsEmptyMatch()) ? MatchType.MatchNone : MatchType.MatchDirectly;
                    }
                }
                else
                {
                    Context.MatchType = MatchType.MatchNone;
                }
            }
            catch (Exception ex)
            {
                // Any failure counts as no match. The result stays null, so the context is cleared
                // below.
                Context.MatchType = MatchType.MatchNone;
                if (ex is AggregateException exs)
                {
                    // Returning true marks every inner exception as handled, so Handle rethrows
                    // none of them.
                    exs.Handle(e =>
                    {
                        Logger.Warning(ex, "RUNTIME_WARNING", "LOAD_MGR", 693);
                        return true;
                    });
                }
                else
                {
                    Logger.Warning(ex, "RUNTIME_WARNING", "LOAD_MGR", 699);
                }
            }
            Logger.Info(result == null ? "匹配失败" : $"匹配成功，ID: {result.EpisodeId}, 匹配结果：{result.AnimeTitle}: {result.EpisodeTitle}");
            // An empty match is treated like a failure for the context. Clearing it means the next
            // call with several candidates cannot use the previous anime and goes to the window.
            if (result != null && !result.IsEmptyMatch())
            {
                context.Update(fileInfo.ToVideoInformation().FileName, result);
            }
            else
            {
                context.Clear();
            }
            return result;
        }

        /// <summary>
        /// Of several candidates, the one of the anime chosen last; null when none is.
        /// </summary>
        private static MatchResult FindContextMatch(MatchContext context, string fileName, List<MatchResult> matches)
        {
            // If the last match has anime id 12 and the candidates are of anime 7 and 12, the
            // first candidate of anime 12 is returned. With no last match the id is 0 and the
            // result is null.
            var lastAnimeId = context.LastMatch?.GetAnimeId() ?? 0;
            return lastAnimeId == 0 ? null : matches.FirstOrDefault(m => m.GetAnimeId() == lastAnimeId);
        }
    }
}
