using System.Reflection;
using System.Resources;

namespace UpdateSettings
{
    internal static class AssemblyExtensions
    {
        /// <summary>
        /// Reads a string of the assembly's Properties.Resources by its key; a key it lacks comes back as is.
        /// </summary>
        public static string GetLocalizedString(this Assembly assembly, string key)
        {
            return new ResourceManager(assembly.GetName().Name + ".Properties.Resources", assembly).GetString(key) ?? key;
        }
    }
}
