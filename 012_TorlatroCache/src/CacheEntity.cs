/*
 * Base cache record: a string key and an edit timestamp, both stored as XML attributes.
 */
using System.Xml.Serialization;

namespace Torlatro.Cache
{
    [System.Serializable]
    public class CacheEntity
    {
        [XmlAttribute("Key")] public string Key;

        [XmlAttribute("LastEditTime")] public string LastEditTime;
    }
}
