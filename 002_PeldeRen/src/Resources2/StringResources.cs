namespace Resources2
{
    /// <summary>
    /// Placeholder for the hidden string table: returns a token made from the number.
    /// </summary>
    internal static class StringResources
    {
        public static string GetString(int number)
        {
            return "#" + number;
        }

        public static string GetLocalizedString(int number)
        {
            return GetString(number);
        }

        public static string uAdqZpf9GZ4(int number)
        {
            return GetString(number);
        }
    }
}
