// The library's duration group names, read from the program's resources.
namespace Locale
{
    /// <summary>
    /// Each property below returns the text of the resource with that name.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The program's resource manager is asked for the name in its configured Culture. A name
        /// that is not in the resources gives null.
        /// </summary>
        private static string GetString(string name) => PeldeRen.Client.Properties.Resources.ResourceManager.GetString(name, PeldeRen.Client.Properties.Resources.Culture);

        /// <summary>
        /// nameof makes each property's name its resource key, so renaming a property also changes
        /// the key it looks up.
        /// </summary>
        internal static string Library_GroupBy_Duration_Less1 => GetString(nameof(Library_GroupBy_Duration_Less1));

        internal static string Library_GroupBy_Duration_1To10 => GetString(nameof(Library_GroupBy_Duration_1To10));

        internal static string Library_GroupBy_Duration_10To20 => GetString(nameof(Library_GroupBy_Duration_10To20));

        internal static string Library_GroupBy_Duration_20To30 => GetString(nameof(Library_GroupBy_Duration_20To30));

        internal static string Library_GroupBy_Duration_30To60 => GetString(nameof(Library_GroupBy_Duration_30To60));

        internal static string Library_GroupBy_Duration_More1h => GetString(nameof(Library_GroupBy_Duration_More1h));

        internal static string Library_GroupBy_Duration_Unknown => GetString(nameof(Library_GroupBy_Duration_Unknown));
    }
}
