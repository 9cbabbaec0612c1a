/*
 * Loads comments from local XML files on disk and turns them into DmItem lists. CheckUrl accepts a
 * path only if it does not start with "nico.local.", ends in ".xml" in any letter case, exists,
 * and has a packet or chat tag near its start. GetComments reads the whole file and hands the text
 * to ParseInputString, which deserializes it through the Packet and Chat classes and maps each
 * kept chat to a DmItem. Search and GetSubResults throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torlatro.DmEngine;
using Zensatec.Provider;

namespace PeldeRen.ClientLibrary.Provider.Nico
{
    [Description("提供对nicovideo.jp和himado.in网站的本地xml弹幕加载功能")]
    [DisplayName("")]
    [Export(typeof(ICommentProvider))]
    public class NicoProvider : ICommentProvider
    {
        #region Static

        public int Version => 20221031;

        public string GetHash(string url)
        {
            // The key is "nico" followed by the string hash code of the path, so equal paths give
            // equal keys within one process.
            return "nico" + url.GetHashCode();
        }
        
        public bool CheckUrl(string url)
        {
            if (url.StartsWith("nico.local."))
            {
                return false;
            }

            // The extension test runs before any disk access, so non-XML paths never touch the
            // file system.
            if (!url.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase)) return false;
            
            if (!File.Exists(url))
            {
                return false;
            }

            return IsXmlNicoFormat(url);
        }

        public string[] SupportUrls => new string[] { "*.xml" };

        /// <summary>
        /// Only the first 200 characters are inspected, so both markers must appear within that
        /// span to be found.
        /// </summary>
        private static bool IsXmlNicoFormat(string c)
        {
            var result = false;

            using (FileStream file = new FileStream(c, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                char[] firstLine = new char[200];

                try
                {
                    using (var stream = new StreamReader(file))
                    {
                        // An empty file makes ReadBlock return 0, and the file is then rejected.
                        if (stream.ReadBlock(firstLine, 0, firstLine.Length) <= 0)
                        {
                            result = false;
                            return false;
                        }

                        // If the file is shorter than 200 characters, the unfilled slots stay '\0'
                        // and become part of the searched string.
                        var line = new string(firstLine);
                        result = line.Contains("<packet>") || line.Contains("<chat ");
                    }
                }
                finally
                {
                    if (file != null)
                        file.Dispose();
                }
            }

            return result;
        }
        
        #endregion

        public string DisplayName => "本地Nico XML弹幕文件";

        public IHttpClientFactory HttpClientFactory { get; set; }
        public IReadOnlyDictionary<string, string> ProviderConfig { get; set; }
        public Task<SearchResult[]> Search(SearchConditions condition)
        {
            throw new NotImplementedException();
        }

        public Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            throw new NotImplementedException();
        }

        public Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            return ParseInputString(File.ReadAllText(searchResultUrl));
        }

        public async Task<List<DmItem>> ParseInputString(string input)
        {
            var list = new List<DmItem>();
            // ReplaceLowOrderAsciiCharacters is applied to the raw text before it is turned into
            // UTF-8 bytes for the serializer.
            input = this.ReplaceLowOrderAsciiCharacters(input);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Packet));
            Packet packet;
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(input)))
                packet = (Packet)xmlSerializer.Deserialize(memoryStream);
            
            // IDs start from the current Unix time in seconds and rise by 3 per kept chat. For
            // example, a start of 1000 gives 1003, then 1006, because the compound assignment
            // yields the new value.
            long fakeid = DateTimeOffset.Now.ToUnixTimeSeconds();
            list = packet.ChatList
                .Where(c => !string.IsNullOrWhiteSpace(c.Message) &&
                            !c.Message.StartsWith("/"))
                        .Select(c =>
                        {
                            // A chat with vpos 1234 gets Time 12.34. Mode is Top only when premium
                            // is exactly "3"; otherwise, including a missing premium, it is
                            // Normal.
                            return new DmItem()
                            {
                                ID = fakeid += 3,
                                Time = c.vpos / (float)100,
                                Mode = c.premium == "3" ? TextMode.Top : TextMode.Normal,
                                UserID = "AC" + c.user_id,
                                Message = c.Message
                            };
                        }).ToList();

            return list;
        }
    }
    
    [XmlRoot("packet")]
    public class Packet
    {
        /// <summary>
        /// Each repeated chat element under the packet root becomes one array entry.
        /// </summary>
        [XmlElement("chat")]
        public Chat[] ChatList;
    }

    public class Chat
    {
        [XmlAttribute]
        public long vpos;

        [XmlAttribute]
        public string user_id;

        [XmlAttribute]
        public string premium;

        /// <summary>
        /// The attribute fields bind by their exact names, and the element's text content becomes
        /// Message.
        /// </summary>
        [XmlText]
        public string Message;
    }
}
