using System.Linq;

namespace NetworkQueries
{
    internal static partial class AddressLookup
    {
        /// <summary>
        /// Open-file dialog filter of the media extensions the player takes (stored without the dot).
        /// </summary>
        public static string GetFileDialogFilter()
        {
            var patterns = string.Join(";", PeldeRen.Client.Properties.Resources.SupportedExtensions.Split('|').Select(e => "*." + e.ToLower()));
            return "视频文件|" + patterns + "|所有文件|*.*";
        }
    }
}
