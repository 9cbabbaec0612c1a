/*
 * Creates and configures the player kernel, loads subtitles into it, and gathers comment items for
 * the current file and match. InitiateParameters assigns Context.PlayerKernel, which
 * LoadSubtitleFile then uses. Match comments and local comments are fetched in parallel, and a
 * further source is queried when too few items result.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CommentLoading
{
    internal partial class LoadManager : GeneralInjected, ILoadManager
    {
        public async Task LoadSubtitleFile(string filePath)
        {
            // Does nothing when no kernel has been assigned yet.
            Context.PlayerKernel?.LoadSubtitle(filePath);
        }

        private async Task<List<DmItem>> GetAllCommentItems(MatchResult currentMatch, FileInformation currentFile)
        {
            var result = new List<DmItem>();
            try
            {
                // Both sources start at once, and their lists are merged only after both finish.
                var tasks = new Task<List<DmItem>>[2]
                {
                    GetMatchComments(currentMatch),
                    LoadLocalComments(currentFile?.FilePath)
                };
                (await Task.WhenAll(tasks)).ToList().ForEach(c =>
                {
                    result.AddRange(c);
                });
            }
            catch (Exception ex)
            {
                // If either task throws, WhenAll rethrows and nothing is merged, so the list stays
                // empty and the fallback below runs.
                Logger.Warning(ex, "GetCommentSource", "FailedWithExceptionWarning", 397);

            }

            // For example, with a threshold of 100 and 40 items gathered, the results of
            // GetComments are appended to the 40.
            if (result.Count < GlobalConfig.Connection.Config.AcplayCommentThresholdCount)
            {
                result.AddRange(await GetComments(currentFile, currentMatch));
            }
            return result;
        }
        #region 识别动作
        /// <summary>
        /// 确认动作：初始化各变量
        /// </summary>
        private async Task<bool> InitiateParameters(bool preferV2)
        {
            // Vlc2 is used only when the config enables it and the caller prefers it.
            Context.PlayerKernel =
                PlayerGenerator.GetPlayerKernel(
                    GlobalConfig.Video.Config.EnableVlcKernel2 && preferV2
                        ? PlayerKernel.Vlc2
                        : PlayerKernel.Vlc);
            Context.PlayerKernel.InitializeParameter.EnableSafeMode =
                GlobalConfig.Video.Config.EnableSafeMode;
            Context.PlayerKernel.InitializeParameter.EnableSubtitleAutoDetection =
                GlobalConfig.Video.Config.EnableSubtitleAutoDetection;
            Context.PlayerKernel.InitializeParameter.SubtitleAutoDetectLevel =
                GlobalConfig.Video.Config.SubtitleAutoDetectLevel;
            Context.PlayerKernel.InitializeParameter.LoadVlcGlobalConfig =
                GlobalConfig.Video.Config.EnableVlcGlobalConfig;
            //以下区块是耗时的操作，尽量放入Task.Run
            return await Task.Run(() => TryInitializeNetworkKernel());
        }
        #endregion
    }
}
