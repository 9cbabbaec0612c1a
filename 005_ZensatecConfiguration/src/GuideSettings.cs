/*
 * Holds a set of boolean flags and a LastVersion string, serialized as elements named after the
 * fields, with no value checks.
 */
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    public class GuideSettings : ConfigurationBase
    {
        public bool VideoPlayerTouch;
        public bool LibraryInitialize;
        public bool StreamMode;
        public bool ChsConvert;
        public bool Net462Upgrade;
        public string LastVersion;
    }
}
