/*
 * Loads Bilibili-style XML danmaku files from disk into lists of DmItem. CheckUrl screens a path
 * by its scheme, extension and existence, then sniffs its first 200 characters for "<s>" or "<d
 * p=". GetHash keys a path by the MD5 of its upper-cased text. ParseLocalFile reads small files as
 * text and hands them to ParseInputString, which cleans the text before loading it, while larger
 * files are streamed straight into an XmlDocument. Both routes end in ParseXml, which turns each
 * "d" child of the root "i" element into a DmItem through ParseXmlNodeToDmItem, so a failed load
 * yields a null list but a bad single element is only dropped.
 */
using Zensatec.Entity;
using Zensatec.Provider;
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace PeldeRen.ClientLibrary.Provider.Local
{
    [System.ComponentModel.Composition.Export(typeof(ICommentProvider))]
    [DisplayName("")]
    [Description("提供对本地XML弹幕文件的加载功能。此插件只支持BiliBili格式的xml文件。")]
    partial class LocalProvider : ICommentProvider, ILocalCommentFileProvider
    {
        /// <summary>
        /// 获取插件的版本代号。版本代号为纯数字，请使用yyyyMMdd格式，
        /// 或者基于yyyyMMdd格式来定义类似于2014083101这样的版本代号。
        /// </summary>
        public int Version { get => _Version; set => _Version = value; }

        /// <summary>
        /// 获取LocalProvider的Hash值。对Local模块来说，其Hash为文件路径（大写）的MD5值。
        /// </summary>
        /// <param name="url">需要获取Hash值的地址或文件</param>
        /// <returns></returns>
        public string GetHash(string url)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Upper-casing first makes paths that differ only in letter case share one hash,
                // and each of the 16 digest bytes becomes two hex digits, giving a 32-character
                // string.
                var data = md5.ComputeHash(Encoding.UTF8.GetBytes(url.ToUpperInvariant()));
                var sBuilder = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // The "x2" format pads with a zero, so byte 0x0A becomes "0a" and the length
                    // stays fixed.
                    sBuilder.AppendFormat("{0:x2}", data[i]);
                }
                return sBuilder.ToString();
            }
        }

        /// <summary>
        /// 当前LocalProvider至支持读取外部的XML文件。
        /// 此处检查路径是否是本地文件。
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool CheckUrl(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) return false;
            if (!url.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) return false;
            if (!File.Exists(url)) return false;

            //读取前200字符判断是否BiliBili XML文件。
            using (var fs = new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(fs))
                {
                    var buffer = new Char[200];
                    // ReadBlock fills up to 200 characters. A shorter file leaves the unused tail
                    // as '\0', which does not affect the Contains checks, and an empty file reads
                    // 0 and returns false.
                    if (sr.ReadBlock(buffer, 0, buffer.Length) > 0)
                    {
                        var bufferString = new string(buffer);
                        return bufferString.Contains("<s>") || bufferString.Contains("<d p=");
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取或设置当前Provider支持的地址列表。
        /// </summary>
        public string[] SupportUrls { get => _SupportUrls; set => _SupportUrls = value; }

        /// <summary>
        /// 获取插件显示名称。
        /// </summary>
        public string DisplayName { get => _DisplayName; set => _DisplayName = value; }

        /// <summary>
        /// 获取HTTP工厂。
        /// </summary>
        public IHttpClientFactory HttpClientFactory { get => _HttpClientFactory; set => _HttpClientFactory = value; }

        public IReadOnlyDictionary<string, string> ProviderConfig { get => _ProviderConfig; set => _ProviderConfig = value; }

        /// <summary>
        /// 解析输入的XML字符串构建成弹幕列表对象
        /// </summary>
        /// <param name="input">输入的内容</param>
        /// <returns>弹幕列表</returns>

        public async Task<List<DmItem>> ParseInputString(string input)
        {
            List<DmItem> comments = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external entities or DTDs that the
                // input refers to.
                doc.XmlResolver = null;
                // 替换低ASCII值字符
                input = this.ReplaceLowOrderAsciiCharacters(input);
                // 修复错误的XML文件
                input = this.FixXmlElement(input);
                // LoadXml parses the text returned by the two helpers above, not the original
                // input.
                doc.LoadXml(input);
                comments = this.ParseXml(doc);

            }
            catch (Exception ex)
            {
                // comments保持为Null
            }
            return comments;
        }

        /// <summary>
        /// XML文件的一些特殊处理
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private List<DmItem> ParseXml(XmlDocument doc)
        {
            var comments = new List<DmItem>();
            // SelectSingleNode("i") picks the root element named i. If there is none it returns
            // null and the ChildNodes access throws, which both callers catch and turn into a null
            // result.
            var Nodes = doc.SelectSingleNode("i")
                .ChildNodes;
            foreach (XmlNode node in Nodes)
            {
                // Only "d" children carry comments. The name check ignores case, and every other
                // child node is skipped.
                if (!node.Name.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                    continue;
                var comment = ParseXmlNodeToDmItem(node);
                // Elements that ParseXmlNodeToDmItem rejects come back as null and are left out,
                // so one malformed element does not abort the whole list.
                if (comment != null)
                    comments.Add(comment);
            }
            return comments;
        }

        /// <summary>
        /// 从XML节点中分析弹幕数据。
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DmItem ParseXmlNodeToDmItem(XmlNode node)
        {
            try
            {
                // The "p" attribute holds comma-separated fields. An element without it splits
                // into a single field and ends in the null branch.
                string[] cttValues = (node as XmlElement).GetAttribute("p").Split(',');
                DmItem comment;
                int version;
                int fontSize;
                // Eight or more fields use index 0 for time, 1 for mode, 2 for size, 3 for color,
                // 4 for timestamp, 6 for user and 7 for ID, and ignore index 5 and anything past
                // 7. For "12.5,4,25,16777215,1600000000,0,abc,99" the result is Time 12.5, Bottom
                // mode, Size 25, Color 16777215, UserID "Uabc" and ID 99.
                if (cttValues.Length >= 8)
                {
                    comment = new DmItem()
                    {
                        Time = float.Parse(cttValues[0], CultureInfo.InvariantCulture)
                    };
                    version = int.Parse(cttValues[1]);
                    fontSize = 1;
                    // Field 1 selects the display mode: 5 gives Top, 4 gives Bottom, anything else
                    // falls back to Normal. The fontSize variable only carries that same test.
                    if (version == 5)
                        fontSize = 5;
                    if (fontSize == 5)
                    {
                        comment.Mode = TextMode.Top;
                    }
                    else if (version == 4)
                    {
                        comment.Mode = TextMode.Bottom;
                    }
                    else
                    {
                        comment.Mode = TextMode.Normal;
                    }
                    comment.Size = int.Parse(cttValues[2]);
                    comment.Color = int.Parse(cttValues[3]);
                    comment.Timestamp = long.Parse(cttValues[4]);
                    // Pool is set to 0 in both branches, whatever the file contains.
                    comment.Pool = 0;
                    comment.UserID = "U" + cttValues[6];
                    comment.ID = long.Parse(cttValues[7]);

                    comment.Message = (node as XmlElement).InnerText;

                    return comment;
                }
                else if (cttValues.Length == 5)
                {
                    // The five-field form reads time, mode, size, color and timestamp in the same
                    // positions and applies the same mode mapping as the longer form.
                    comment = new DmItem()
                    {
                        Time = float.Parse(cttValues[0], CultureInfo.InvariantCulture)
                    };
                    version = int.Parse(cttValues[1]);
                    fontSize = 1;
                    if (version == 5)
                        fontSize = 5;
                    if (fontSize == 5)
                    {
                        comment.Mode = TextMode.Top;
                    }
                    else if (version == 4)
                    {
                        comment.Mode = TextMode.Bottom;
                    }
                    else
                    {
                        comment.Mode = TextMode.Normal;
                    }
                    comment.Pool = 0;
                    comment.Size = int.Parse(cttValues[2]);
                    comment.Color = int.Parse(cttValues[3]);
                    comment.Timestamp = long.Parse(cttValues[4]);
                    comment.UserID = "U" + cttValues[4];
                    comment.ID = long.Parse(cttValues[4]);
                    comment.Message = (node as XmlElement).InnerText;

                    return comment;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Any parse exception, such as a non-numeric field or a value out of range for int
                // or long, drops only this element.
                return null;
            }
        }

        /// <summary>
        /// 读取本地的XML弹幕文件
        /// </summary>
        /// <param name="filePath">本地文件路径</param>
        /// <returns></returns>

        public async Task<List<DmItem>> ParseLocalFile(string filePath)
        {
            try
            {
                // 0x500000 is 5,242,880 bytes (5 MiB). Files up to that size are read whole into a
                // string and go through ParseInputString and its cleanup helpers. Larger files
                // skip those helpers and are handed to XmlDocument as they are.
                if (new FileInfo(filePath).Length <= 0x500000L)
                {
                    return await ParseInputString(File.ReadAllText(filePath));
                }
                // FileShare.ReadWrite allows the file to be opened while another process still
                // holds it open for writing.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fs);
                    return ParseXml(doc);
                }
            }
            catch(Exception e)
            {
                // Missing files, read errors and XML load errors all come back as null rather than
                // as an exception.
                return null;
            }
        }

        private int _Version = 20200918;
        /// <summary>
        /// Read as a regular expression, the pattern matches any string ending in ".xml", with case
        /// significant.
        /// </summary>
        private string[] _SupportUrls = new string[] { "^.+\\.(xml)$" };
        private string _DisplayName = "本地XML弹幕文件";
        private IHttpClientFactory _HttpClientFactory;
        private IReadOnlyDictionary<string, string> _ProviderConfig;
    }
}
