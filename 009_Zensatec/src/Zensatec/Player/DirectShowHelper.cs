/*
 * Lists the names of the registered legacy DirectShow filters.
 */
using System.Collections.Generic;
using System.Linq;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.VideoImageSource;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace Zensatec.Player
{
    public abstract class DirectShowHelper
    {
        public static List<string> EnumDirectShowFilters()
        {
            // OfType keeps only Filter entries, so any other or null entries are skipped before
            // the names are taken.
            return Filters.LegacyFilters.OfType<Filter>().Select(f => f.Name).ToList();
        }
    }
}
