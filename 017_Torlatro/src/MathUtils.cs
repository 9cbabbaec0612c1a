/*
 * Integer clamp: a value below min gives min, and a value above max gives max.
 */
namespace Torlatro
{
    public static class MathUtils
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
