/*
 * Reads a named value from Settings1.Default; non-string values come back as null.
 */
namespace PeldeRen.ClientLibrary.Properties
{
    public abstract class Settings
    {
        public static string GetSetting(string settingName)
        {
            return Settings1.Default[settingName] as string;
        }
    }
}
