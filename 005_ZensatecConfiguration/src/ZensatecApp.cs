using System;
using System.IO;

namespace Zensatec.Configuration
{
    public static class ZensatecApp
    {
        /// <summary>
        /// The program's folder under the user's application data.
        /// </summary>
        public static string ApplicationDataDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zensatec");
            }
        }
    }
}
