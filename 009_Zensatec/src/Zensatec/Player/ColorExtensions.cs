/*
 * Converts between WPF Colors and integers packed as 0xRRGGBB; the top byte is ignored on input
 * and alpha is forced to 255.
 */
using System.Windows.Media;

namespace Zensatec.Player
{
    public static class ColorExtensions
    {
        public static Color ToColor(this int argb)
        {
            byte r = (byte)((argb >> 16) & 0xFF);
            byte g = (byte)((argb >> 8) & 0xFF);
            byte b = (byte)(argb & 0xFF);

            return Color.FromArgb(0xFF, r, g, b);
        }

        public static int ToInt32(this Color color)
        {
            // Alpha is dropped, so ToColor(c.ToInt32()) gives back c only when c is opaque; e.g.
            // R=1, G=2, B=3 packs to 66051.
            return color.R * 256 * 256 + color.G * 256 + color.B;
        }
    }
}
