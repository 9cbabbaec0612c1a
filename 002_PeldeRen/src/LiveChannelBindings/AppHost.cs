using System.Collections.Generic;
using Linking;

namespace LiveChannelBindings
{
    /// <summary>
    /// What the live channel being played binds: its comment sources and its rank.
    /// </summary>
    internal static class AppHost
    {
        private static int selectedIndex;

        public static List<SourceBinding> Requiredlist { get; set; }

        public static List<SourceBinding> GetSourceBindings()
        {
            return Requiredlist;
        }

        public static void SetSelectedIndex(int index)
        {
            selectedIndex = index;
        }

        public static int GetSelectedIndex()
        {
            return selectedIndex;
        }
    }
}
