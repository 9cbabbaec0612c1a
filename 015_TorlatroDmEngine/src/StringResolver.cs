namespace Torlatro.DmEngine
{
    /// <summary>
    /// Placeholder for the hidden string table: returns a token made from the number.
    /// </summary>
    internal static class StringResolver
    {
        public static string Resolve(int number)
        {
            return "#" + number;
        }
    }
}
