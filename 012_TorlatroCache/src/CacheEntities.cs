/*
 * XML root Cache element wrapping a list of entries, each serialized as Item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torlatro.Cache
{
    [XmlRoot("Cache")]
    [System.Serializable]
    public class CacheEntities<T> where T : CacheEntity, new()
    {
        [XmlElement("Item")]
        public List<T> Entities = new List<T>();
    }
}
