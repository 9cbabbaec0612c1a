/*
 * Marks comments as Ignored and converts their script for display. Both public entry points first
 * refresh the official rules when the download interval has passed, then convert and filter.
 * ApplyFilterAndSave works on the live comment objects and can widen the set to every loaded
 * comment after SetUpdateFlag. ApplyFilterToDmItemList returns only the comments that were not
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Service;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity;

namespace FilterManagement
{
    /// <summary>
    /// Marks comments Ignored by the filter settings: the user's rules, the server's rules (fetched
    /// again every DownloadFilterLoopDays) and the advanced filters; converts their script by
    /// ChsConvertMode.
    /// </summary>
    internal class FilterManager : GeneralInjected, IFilterManager
    {
        private const string LastDownloadFormat = "yyyy-MM-dd";
        private static readonly TimeSpan ShortTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Set by SetUpdateFlag and consumed by the next ApplyFilterAndSave, which clears it.
        /// </summary>
        private bool m_updateFlag;

        [Inject]
        public IContext Context { get; set; }

        public void SetUpdateFlag()
        {
            m_updateFlag = true;
        }

        public async Task ApplyFilterAndSave(IEnumerable<VisualDmItem> visualDmItems)
        {
            await RefreshOfficialFilter();
            // After a settings change every loaded comment is processed again, not only the new ones.
            var items = m_updateFlag ? Context.VisualItemCollection.VisualDmItems.ToList() : visualDmItems.ToList();
            m_updateFlag = false;
            ConvertScript(items);
            ApplyFilter(items);
        }

        public async Task<List<DmItem>> ApplyFilterToDmItemList(List<DmItem> dmItems)
        {
            await RefreshOfficialFilter();
            ConvertScript(dmItems);
            var visualDmItems = dmItems.Select(dm => new VisualDmItem(dm)).ToList();
            ApplyFilter(visualDmItems);
            // The indexes match because visualDmItems was built in dmItems' order. ApplyFilter
            // only sorts a view of it and flags the same objects.
            return dmItems.Where((dm, i) => !visualDmItems[i].Ignored).ToList();
        }

        private static void ApplyFilter(List<VisualDmItem> items)
        {
            var config = GlobalConfig.Filter.Config;
            // Custom rules come first, then official ones unless disabled. Empty patterns are
            // dropped because IndexOf with an empty string returns 0 and would match every
            // message.
            var rules = config.CustomFilter.Concat(config.DisableOfficialFilter ? new FilterItem[0] : config.OfficialFilter)
                .Where(rule => !string.IsNullOrEmpty(rule.FilterString)).ToList();
            var sentByUser = new HashSet<string>();
            var lastShown = new Dictionary<string, float>();
            // Working in time order means the duplicate and short-time checks compare each comment
            // only with earlier ones.
            foreach (var item in items.OrderBy(dm => dm.Time))
            {
                var message = item.Message ?? "";
                // Checks stop at the first hit, so an ignored comment never updates lastShown. For
                // example, one message at 0 s is shown, at 5 s it is ignored because 5 < 10, and
                // at 12 s it is shown because 12 − 0 ≥ 10.
                if (rules.Any(rule => IsMatch(rule, message))
                    || (config.AdvFilterEmoji && message.Any(char.IsSurrogate))
                    || (config.AdvFilterUserDuplicate && !sentByUser.Add(item.UserID + "\n" + message))
                    || (config.AdvFilterMultipleInShortTime && lastShown.TryGetValue(message, out var time) && item.Time - time < ShortTime.TotalSeconds))
                {
                    item.Ignored = true;
                    continue;
                }
                lastShown[message] = item.Time;
            }
        }

        private static bool IsMatch(FilterItem rule, string message)
        {
            if (!rule.IsRegex)
            {
                // Plain rules match as case-insensitive substrings.
                return message.IndexOf(rule.FilterString, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            try
            {
                // Regex rules run with no options, so they are case-sensitive unless the pattern
                // says otherwise.
                return Regex.IsMatch(message, rule.FilterString);
            }
            catch (ArgumentException)
            {
                // A rule that is no valid pattern filters nothing.
                return false;
            }
        }

        private static void ConvertScript(IEnumerable<DmItem> items)
        {
            // 1 shows every comment in simplified script, 2 in traditional; 0 leaves them as sent.
            var mode = GlobalConfig.CommentAppearance.Config.ChsConvertMode;
            // Any value other than 1 or 2 returns here, not only 0.
            if (mode != 1 && mode != 2)
            {
                return;
            }
            foreach (var item in items.Where(dm => !string.IsNullOrEmpty(dm.Message)))
            {
                // Messages are rewritten in place, so the change stays on the stored items.
                item.Message = mode == 1 ? item.Message.ToSimplified() : item.Message.ToTraditional();
            }
        }

        private static async Task RefreshOfficialFilter()
        {
            var config = GlobalConfig.Filter.Config;
            // The download is skipped when it is disabled, or when the stored date parses and
            // fewer days than DownloadFilterLoopDays have passed. For example, 3 days with a loop
            // of 7 skips. A missing or unparsable date forces a download.
            if (config.DisableOfficialFilter
                || (DateTime.TryParseExact(config.LastDownload, LastDownloadFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var lastDownload)
                    && (DateTime.Today - lastDownload).TotalDays < config.DownloadFilterLoopDays))
            {
                return;
            }
            try
            {
                config.OfficialFilter = (await ServiceFactory.FilterService.GetFilterItems()).ToArray();
                // The date is written in the same invariant format that the check above parses.
                config.LastDownload = DateTime.Today.ToString(LastDownloadFormat, CultureInfo.InvariantCulture);
                GlobalConfig.Filter.Save();
            }
            catch (Exception e)
            {
                // The rules from the last download stay in force.
                Logger.Warning(e);
            }
        }
    }
}
