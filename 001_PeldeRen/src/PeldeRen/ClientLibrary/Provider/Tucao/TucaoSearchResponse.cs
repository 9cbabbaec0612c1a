/*
 * Maps an XML search reply for XmlSerializer. The info root holds total_count and one result
 * element, whose repeated data children each become one TucaoSearchData.
 */
using System;
using System.Xml.Serialization;

namespace PeldeRen.ClientLibrary.Provider.Tucao
{
    [Serializable]
    [XmlRoot("info")]
    public class TucaoSearchResponse
    {
        [XmlElement("total_count")]
        public int TotalCount;
        [XmlElement("result")]
        public TucaoSearchResult Result;
    }

    [Serializable]
    public class TucaoSearchResult
    {
        /// <summary>
        /// Because XmlElement sits on an array, the data elements lie directly inside result with
        /// no wrapper, one array entry per element.
        /// </summary>
        [XmlElement("data")]
        public TucaoSearchData[] DataCollection;
    }

    [Serializable]
    public class TucaoSearchData
    {
        [XmlElement("hid")]
        public string HId;
        [XmlElement("typeid")]
        public string TypeId;
        [XmlElement("mukio")]
        public int CommentCount;
        [XmlElement("title")]
        public string Title;
        [XmlElement("description")]
        public string Description;
        [XmlElement("thumb")]
        public string ImageUrl;
        [XmlElement("part")]
        public int PartCount;
    }
}
